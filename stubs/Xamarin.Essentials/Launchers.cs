// Stands in for Xamarin.Essentials on a device: browser, other apps and maps. This device has
// none to open, so each call opens nothing and completes.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Task.CompletedTask;
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(false);

        public static Task OpenAsync(string uri) => Task.CompletedTask;
    }

    public static class Map
    {
        public static Task OpenAsync(Location location) => Task.CompletedTask;
    }
}
