// Stand-in for AndroidX.Core.App.NotificationCompat (androidx.core): builds an Android.App.Notification (title, text,
// priority, icon, big text or inbox lines, content intent, auto-cancel).
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityMin = -2;
        public const int PriorityLow = -1;
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;

        public abstract class Style : Java.Lang.Object
        {
            internal abstract IList<string> Linhas { get; }
            internal virtual string Titulo => null;
        }

        public class BigTextStyle : Style
        {
            string texto;
            string titulo;

            public BigTextStyle() { }
            public BigTextStyle(Builder builder) { builder?.SetStyle(this); }

            public BigTextStyle BigText(string cs) { texto = cs; return this; }
            public BigTextStyle SetBigContentTitle(string title) { titulo = title; return this; }

            internal override IList<string> Linhas => texto == null ? new List<string>() : new List<string> { texto };
            internal override string Titulo => titulo;
        }

        public class InboxStyle : Style
        {
            readonly List<string> linhas = new List<string>();
            string titulo;

            public InboxStyle() { }
            public InboxStyle(Builder builder) { builder?.SetStyle(this); }

            public InboxStyle AddLine(string cs) { linhas.Add(cs); return this; }
            public InboxStyle SetBigContentTitle(string title) { titulo = title; return this; }

            internal override IList<string> Linhas => new List<string>(linhas);
            internal override string Titulo => titulo;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context contexto;
            readonly string canal;
            string titulo, texto;
            int prioridade, icone;
            Style estilo;
            PendingIntent aoTocar, aoApagar;
            bool autoCancelar, continua;

            public Builder(Context context, string channelId)
            {
                contexto = context;
                canal = channelId;
            }

            public Builder SetContentTitle(string title) { titulo = title; return this; }
            public Builder SetContentText(string text) { texto = text; return this; }
            public Builder SetPriority(int pri) { prioridade = pri; return this; }
            public Builder SetSmallIcon(int icon) { icone = icon; return this; }
            /// <summary>
            /// The bitmap is ignored here, and Build puts no large icon on the notification; the
            /// real builder keeps it as the large icon.
            /// </summary>
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetStyle(Style style) { estilo = style; return this; }
            /// <summary>
            /// The vibration pattern is ignored here; the real builder stores it on the
            /// notification.
            /// </summary>
            public Builder SetVibrate(long[] pattern) => this;
            /// <summary>
            /// The sound is ignored here; the real builder stores it on the notification.
            /// </summary>
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetAutoCancel(bool autoCancel) { autoCancelar = autoCancel; return this; }
            public Builder SetOngoing(bool ongoing) { continua = ongoing; return this; }
            public Builder SetContentIntent(PendingIntent intent) { aoTocar = intent; return this; }
            public Builder SetDeleteIntent(PendingIntent intent) { aoApagar = intent; return this; }
            /// <summary>
            /// Ignored here, so the notification keeps the channel given to the constructor; the
            /// real call replaces that channel.
            /// </summary>
            public Builder SetChannelId(string channelId) => this;

            public Notification Build()
            {
                var n = new Notification
                {
                    ChannelId = canal,
                    Titulo = estilo?.Titulo ?? titulo,
                    Texto = texto,
                    Prioridade = prioridade,
                    Icone = icone,
                    ContentIntent = aoTocar,
                    DeleteIntent = aoApagar,
                };
                if (estilo != null) n.Linhas = estilo.Linhas;
                if (autoCancelar) n.Flags |= NotificationFlags.AutoCancel;
                if (continua) n.Flags |= NotificationFlags.OngoingEvent;
                return n;
            }
        }
    }
}
