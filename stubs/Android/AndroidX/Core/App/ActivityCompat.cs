// Stand-in for AndroidX.Core.App.ActivityCompat (androidx.core): permission requests and rationale through the activity.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        protected ActivityCompat() { }

        /// <summary>
        /// This passes straight to the activity; the real ActivityCompat first throws for a null or
        /// empty permission.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
        public static void StartActivityForResult(Android.App.Activity activity, Intent intent, int requestCode, Android.OS.Bundle options) => activity.StartActivityForResult(intent, requestCode, options);
    }
}
