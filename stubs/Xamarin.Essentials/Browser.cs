// Stand-in for Xamarin.Essentials.Browser (Android): opens the URI with an ACTION_VIEW intent, which the device hands to
// its browser app (a line on the screen).
using Android.Content;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public enum BrowserTitleMode { Default = 0, Show = 1, Hide = 2 }

    [Flags]
    public enum BrowserLaunchFlags { None = 0, LaunchAdjacent = 1, PresentAsPageSheet = 2, PresentAsFormSheet = 4 }

    public class BrowserLaunchOptions
    {
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
        public BrowserLaunchMode LaunchMode { get; set; } = BrowserLaunchMode.SystemPreferred;
        public BrowserTitleMode TitleMode { get; set; } = BrowserTitleMode.Default;
        public BrowserLaunchFlags Flags { get; set; } = BrowserLaunchFlags.None;
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), new BrowserLaunchOptions());
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), new BrowserLaunchOptions { LaunchMode = launchMode });
        public static Task OpenAsync(string uri, BrowserLaunchOptions options) => OpenAsync(new Uri(uri), options);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, new BrowserLaunchOptions());
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            // Every option is ignored here, so even SystemPreferred opens a plain ACTION_VIEW
            // intent; Xamarin.Essentials does that only for External and otherwise opens a Custom
            // Tab with the toolbar color and title mode.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
            intent.AddFlags(ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(intent);
            return Task.FromResult(true);
        }
    }
}
