// Stand-in for Android.Provider.Settings (Mono.Android): the settings screens' actions and Secure.ANDROID_ID, a
// 64-bit hex number made once per device and kept in its data folder.
using System;
using System.IO;
using Android.Content;
using Android.Host;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionRequestScheduleExactAlarm = "android.settings.REQUEST_SCHEDULE_EXACT_ALARM";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            static readonly object trava = new object();

            public static string GetString(ContentResolver resolver, string name)
            {
                // The resolver is ignored and any name but AndroidId gives null, unlike Android,
                // which reads the named setting through the resolver.
                if (name != AndroidId) return null;
                lock (trava)
                {
                    var arquivo = Path.Combine(Dispositivo.PastaDeDados ?? Path.GetTempPath(), "android_id");
                    if (File.Exists(arquivo)) return File.ReadAllText(arquivo).Trim();
                    var id = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0).ToString("x16");
                    File.WriteAllText(arquivo, id);
                    return id;
                }
            }
        }
    }
}
