// Stand-in for AndroidX.AppCompat.App.AppCompatDelegate (androidx.appcompat): the process-wide AppCompat settings.
namespace AndroidX.AppCompat.App
{
    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static bool CompatVectorFromResourcesEnabled { get; set; }
        /// <summary>
        /// Only stored; AppCompat applies changes to open activities.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}
