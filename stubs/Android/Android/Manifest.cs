// Stand-in for Android.Manifest (Mono.Android): the permission names.
namespace Android
{
    public sealed partial class Manifest
    {
        /// <summary>
        /// Only these permission names exist here, while Mono.Android's Manifest.Permission defines
        /// many more.
        /// </summary>
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Internet = "android.permission.INTERNET";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReceiveBootCompleted = "android.permission.RECEIVE_BOOT_COMPLETED";
            public const string ScheduleExactAlarm = "android.permission.SCHEDULE_EXACT_ALARM";
            public const string WakeLock = "android.permission.WAKE_LOCK";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
