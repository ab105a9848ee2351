// Stand-in for the ImageCircle plug-in, which no registry serves: the round image is drawn by a
// platform renderer, so here it is a plain Image.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
