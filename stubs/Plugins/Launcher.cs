// Stand-in for Xamarin.Essentials' Launcher, which throws off a phone: the device would open the
// address in its own app; here it is printed as "[launcher] <uri>".
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }
    }
}
