// Stand-in for Android.App.Notification, NotificationChannel, NotificationImportance and NotificationManager
// (Mono.Android): notifications posted are shown as a line on the device's screen and kept until cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Runtime;

namespace Android.App
{
    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    [Flags]
    public enum NotificationFlags
    {
        ShowLights = 1,
        OngoingEvent = 2,
        Insistent = 4,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64
    }

    public class Notification : Java.Lang.Object, Android.OS.IParcelable
    {
        public Notification() { }

        public string ChannelId { get; set; }
        public string Titulo { get; set; }
        public string Texto { get; set; }
        /// <summary>The expanded content: a big text or an inbox's lines.</summary>
        public IList<string> Linhas { get; set; } = new List<string>();
        public int Prioridade { get; set; }
        public int Icone { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent DeleteIntent { get; set; }
        public NotificationFlags Flags { get; set; }
        public long When { get; set; } = Java.Lang.JavaSystem.CurrentTimeMillis();

        public override string ToString()
            => (Titulo ?? "") + (Texto != null ? " — " + Texto : "") + (Linhas.Count > 0 ? " [" + string.Join(" / ", Linhas) + "]" : "");
    }

    public class NotificationChannel : Java.Lang.Object, Android.OS.IParcelable
    {
        public NotificationChannel(string id, string name, [GeneratedEnum] NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public NotificationChannel(string id, Java.Lang.ICharSequence name, [GeneratedEnum] NotificationImportance importance)
            : this(id, name?.ToString(), importance) { }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        public bool ShouldVibrate { get; private set; }
        public long[] VibrationPattern { get; private set; }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
        public void SetVibrationPattern(long[] vibrationPattern)
        {
            VibrationPattern = vibrationPattern;
            ShouldVibrate = vibrationPattern != null && vibrationPattern.Length > 0;
        }
        /// <summary>
        /// Lights and badge settings are dropped in this stub, while Android stores them on the
        /// channel (ShouldShowLights, CanShowBadge).
        /// </summary>
        public void EnableLights(bool lights) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Padrao { get; } = new NotificationManager();

        readonly Dictionary<string, NotificationChannel> canais = new Dictionary<string, NotificationChannel>();
        readonly Dictionary<(string Tag, int Id), Notification> ativas = new Dictionary<(string, int), Notification>();

        NotificationManager() { }

        /// <summary>The notifications showing (id and notification).</summary>
        public IReadOnlyList<(int Id, Notification Notificacao)> Ativas
        {
            get { lock (ativas) return ativas.Select(a => (a.Key.Id, a.Value)).ToList(); }
        }

        public bool AreNotificationsEnabled() => !Dispositivo.PermissoesNegadas.Contains("android.permission.POST_NOTIFICATIONS");

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Here an id that already exists keeps its first channel unchanged, whereas Android
            // updates the stored channel's name and description from the new one.
            lock (canais) if (!canais.ContainsKey(channel.Id)) canais[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (canais) return canais.TryGetValue(channelId, out var c) ? c : null;
        }

        public void DeleteNotificationChannel(string channelId)
        {
            lock (canais) canais.Remove(channelId);
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            // Without the permission (Android 13+) or without a channel (Android 8+) nothing is shown.
            if (!AreNotificationsEnabled()) return;
            if (notification.ChannelId == null || GetNotificationChannel(notification.ChannelId) == null)
            {
                Android.Util.Log.Error("NotificationService", "No Channel found for pkg=" + Dispositivo.NomeDoPacote + ", channelId=" + notification.ChannelId);
                return;
            }
            lock (ativas) ativas[(tag, id)] = notification;
            Dispositivo.Mostrar("Notificação: " + notification);
        }

        public void Cancel(int id) => Cancel(null, id);

        public void Cancel(string tag, int id)
        {
            lock (ativas) ativas.Remove((tag, id));
        }

        public void CancelAll()
        {
            lock (ativas) ativas.Clear();
        }

        /// <summary>The user taps a notification: its content intent is sent, and it goes away if it auto-cancels.</summary>
        public void Tocar(int id)
        {
            Notification n;
            lock (ativas)
            {
                var par = ativas.FirstOrDefault(a => a.Key.Id == id);
                n = par.Value;
                if (n != null && (n.Flags & NotificationFlags.AutoCancel) != 0) ativas.Remove(par.Key);
            }
            n?.ContentIntent?.Send();
        }
    }
}
