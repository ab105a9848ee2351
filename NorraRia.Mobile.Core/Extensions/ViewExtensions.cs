/*
 * Both methods only call FadeTo with the given target opacity and length in milliseconds, so the
 * opacity the caller passes decides which way it fades.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class ViewExtensions
    {
        public static Task<bool> FadeOut(this VisualElement view, double opacity, uint length) => view.FadeTo(opacity, length);

        public static Task<bool> FadeIn(this VisualElement view, double opacity, uint length) => view.FadeTo(opacity, length);
    }
}
