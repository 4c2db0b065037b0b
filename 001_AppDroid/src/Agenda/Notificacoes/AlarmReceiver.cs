/*
 * Handles the broadcast that a scheduled event alarm fires: it reads the serialized event from the
 * intent, appends it to the stored list of notified events and posts one notification covering
 * every stored event.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Core.Agenda;
using Newtonsoft.Json;

namespace App.Droid.Agenda.Notificacoes
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "br.com.torbetec.AlarmReceiver" })]
    public class AlarmReceiver : BroadcastReceiver
    {
        // Every alarm uses this same ID, so each new notification replaces the previous one rather
        // than stacking.
        public int notificacaoId = 1;

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.GetStringExtra("eventoNotificado") != null)
            {
                // The extra holds the event as JSON, written by the alarm scheduler when it built
                // the pending intent.
                var eventoNotificado = JsonConvert.DeserializeObject<Evento>(intent.GetStringExtra("eventoNotificado"));
                var eventos = new NotificacaoDeEventosSharedPreferences().SalvarEvento(eventoNotificado);
                new NotificacaoDoEvento(context).MontarNotificacao(eventos, notificacaoId, intent.GetBooleanExtra("isBoot", false));
            }
        }
    }
}
