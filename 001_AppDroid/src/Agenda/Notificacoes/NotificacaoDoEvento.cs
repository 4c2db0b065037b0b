/*
 * Builds and posts the single agenda notification that lists the stored notified events. One event
 * gets an expandable text body and carries its ID to the launch screen. Several events get an
 * inbox layout with one line per event, and no event ID is passed. The channel ID and the
 * notification ID are the same number, and on API 26+ the channel is created on first use.
 * `LimparNotificacoes` empties the stored list and removes the app's notifications, so the next
 * alarm starts a fresh list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using System;
using System.Collections.Generic;
using AndroidX.Core.App;
using Java.Lang;
using Core.Agenda;

namespace App.Droid.Agenda.Notificacoes
{
    public class NotificacaoDoEvento
    {
        private readonly Context _context;
        private readonly NotificationManager _notificationManager;
        private string _textoDaNotificacaoAgrupada = "Atividades pendentes";

        public NotificacaoDoEvento(Context context)
        {
            _context = context;
            _notificationManager = _context.GetSystemService(Context.NotificationService) as NotificationManager;
        }

        /// <summary>
        /// `eventos` must hold at least one item, because the first entry is read unconditionally
        /// for the message text.
        /// </summary>
        public void MontarNotificacao(List<Evento> eventos, int notificacaoId, bool isBoot)
        {
            var largeIcon = BitmapFactory.DecodeResource(_context.Resources, Resource.Mipmap.icon);

            var taskStackBuilder = Android.App.TaskStackBuilder.Create(_context);           

            var bigTextStyle = new NotificationCompat.BigTextStyle();           
            bigTextStyle.BigText(MontarMensagem(eventos[0]));

            // The channel ID is the notification ID as text, so it matches the channel created
            // further down.
            var notificationBuilder = new NotificationCompat.Builder(_context, string.Format("{0}", notificacaoId))
                 .SetContentTitle("Peltaro")
                 .SetContentText(MontarMensagem(eventos[0]))
                 .SetPriority(NotificationCompat.PriorityHigh)
                 .SetSmallIcon(Resource.Drawable.icon_app)
                 .SetStyle(bigTextStyle)
                 .SetVibrate(new long[] { 1000, 1000 })
                 .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                 .SetLargeIcon(largeIcon)              
                 .SetAutoCancel(true);

            var resultIntent = new Intent(_context, typeof(LaunchScreen));

            resultIntent.PutExtra("isBoot", isBoot);
            resultIntent.PutExtra("isNotificacao", true);

            // Only a single event gets a specific ID to open; with two or more, the launch screen
            // receives just the notification and boot flags.
            if (eventos.Count < 2)
            {
                resultIntent.PutExtra("eventoID", eventos[0].ID);
            }
            else
            {
                NotificationCompat.InboxStyle inboxStyle = new NotificationCompat.InboxStyle().SetBigContentTitle("Peltaro");
                foreach (var l in eventos)
                    inboxStyle.AddLine(MontarMensagem(l));

                // Replaces the big-text style set earlier, so only the inbox lines are shown for
                // grouped events.
                notificationBuilder.SetStyle(inboxStyle);

            }
            // Request code 0 with `UpdateCurrent` means each new notification refreshes the extras
            // of the same activity pending intent.
            notificationBuilder.SetContentIntent(PendingIntent.GetActivity(_context, 0, resultIntent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable));

            // Overrides the per-event content text set on the builder, so the collapsed view
            // always shows the grouped caption.
            notificationBuilder.SetContentText(_textoDaNotificacaoAgrupada);

            // Channels exist only from API 26; an existing channel is reused so its settings are
            // not recreated on every alarm.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                var notificationChannel = _notificationManager.GetNotificationChannel(string.Format("{0}", notificacaoId));
                if (notificationChannel == null)
                {
                    notificationChannel = new NotificationChannel(string.Format("{0}", notificacaoId), _textoDaNotificacaoAgrupada, NotificationImportance.High);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.SetVibrationPattern(new long[] { 1000, 1000 });      
                    _notificationManager.CreateNotificationChannel(notificationChannel);
                }
            }
            taskStackBuilder.AddParentStack(Class.FromType(typeof(ListagemAgenda)));
            taskStackBuilder.AddNextIntent(resultIntent);
            _notificationManager.Notify(notificacaoId, notificationBuilder.Build());
        }

        /// <summary>
        /// Clearing the stored list alongside the visible notifications keeps the next alarm from
        /// listing events the user already dismissed.
        /// </summary>
        public void LimparNotificacoes()
        {
            new NotificacaoDeEventosSharedPreferences().LimparPreferencias();
            ((NotificationManager)_context.GetSystemService(Context.NotificationService)).CancelAll();
        }

        private string MontarMensagem(Evento evento)
        {
            return NotificacoesDaAgenda.Make().ObterMensagemDaNotificacao(evento);
        }
    }
}
