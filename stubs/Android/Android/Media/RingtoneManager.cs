// Stand-in for Android.Media.RingtoneManager and RingtoneType (Mono.Android): the default sounds' URIs.
using System;

namespace Android.Media
{
    [Flags]
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7
    }

    /// <summary>
    /// Only GetDefaultUri is provided here, while Android's RingtoneManager also lists and plays
    /// sounds.
    /// </summary>
    public class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            switch (type)
            {
                case RingtoneType.Ringtone: return Android.Net.Uri.Parse("content://settings/system/ringtone");
                case RingtoneType.Notification: return Android.Net.Uri.Parse("content://settings/system/notification_sound");
                case RingtoneType.Alarm: return Android.Net.Uri.Parse("content://settings/system/alarm_alert");
                default: return null;
            }
        }
    }
}
