/*
 * Schedules one exact wake-up alarm per upcoming agenda event, each targeting the alarm receiver
 * with the event serialized as JSON in the intent. An `AlarmeDeEventos` instance loads its event
 * list once, in its constructor, for the company and collaborator taken from the session, or from
 * the stored multi-account collaborator after a reboot. `AlarmeDeEventosService` is the entry
 * point callers use: each call builds a fresh `AlarmeDeEventos`, so every scheduling pass reads
 * current events. Alarms are keyed by event ID through the pending intent's request code, which is
 * how a later cancel finds them.
 */
using Core.Agenda;
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Agenda.Notificacoes
{
    public class AlarmeDeEventos
    {
        /// <summary>
        /// Only this one intent object is reused for every event; its extras are overwritten before
        /// each alarm is registered.
        /// </summary>
        private readonly Android.Content.Context _context;
        private readonly bool _isBoot;
        private readonly Android.Content.Intent _alarmeReceiverIntent;
        private readonly Android.App.AlarmManager _alarmManager;
        private readonly List<Evento> _eventos;
        private readonly NotificacoesDaAgenda _notificacoesDaAgenda;

        public AlarmeDeEventos(Android.Content.Context context, bool isBoot = false)
        {
            _context = context;
            _isBoot = isBoot;
            _alarmeReceiverIntent = new Android.Content.Intent(context, typeof(AlarmReceiver));
            _alarmManager = (Android.App.AlarmManager)context.GetSystemService(Android.Content.Context.AlarmService);
            // Resolved before the event query because the query is filtered by these IDs.
            var (empresaId, colaboradorId) = ObterEmpresaEColaboradorId(isBoot);
            _notificacoesDaAgenda = NotificacoesDaAgenda.Make();
            _eventos = NotificacoesDaAgenda.Make().BuscarEventos(empresaId, colaboradorId);
        }

        /// <summary>
        /// After a reboot there is no logged-in session, so the IDs come from the multi-account
        /// collaborator in use; if there is none, (0, 0) is passed on to the event query.
        /// </summary>
        private (int empresaId, int colaboradorId) ObterEmpresaEColaboradorId(bool isBoot)
        {
            if (!isBoot)
            {
                return (Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId);
            }

            var colaborador = Core.Colaboradores.ColaboradorMulticonta.BuscarColaboradorEmUso();
            if (colaborador == null)
            {
                return (0, 0);
            }
            return (colaborador.EmpresaID, colaborador.ID);
        }

        /// <summary>
        /// A positive `eventoId` cancels that event's existing alarm first. Every event whose
        /// notification time has not yet passed is then scheduled again. Any exception is logged
        /// and stops the loop, so events after the failing one get no alarm.
        /// </summary>
        public void AgendarNotificacoes(int eventoId = 0)
        {
            if (eventoId > 0)
            {
                CancelarAlarme(eventoId);
            }

            try
            {
                foreach (var evento in _eventos.Where(_notificacoesDaAgenda.NaoPassouDaHoraDaNotificacao))
                {
                    // With `UpdateCurrent`, the pending intent created for this event's ID takes
                    // the extras set here, so each event's alarm carries its own JSON.
                    _alarmeReceiverIntent.PutExtra("eventoNotificado", JsonConvert.SerializeObject(evento));
                    _alarmeReceiverIntent.PutExtra("isBoot", _isBoot);
                    IniciarAlarme(evento);
                }
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        private void IniciarAlarme(Evento evento)
        {
            var dataDaNotificacao = _notificacoesDaAgenda.ObterDataDaNotificacao(evento);
            // Converts the wall-clock target into an epoch timestamp. For example, a notification
            // at 10:30 checked at 10:00 gives 1,800,000 ms, which is added to the current epoch
            // milliseconds.
            var milissegundosParaAlarme = Convert.ToInt64((dataDaNotificacao - DateTime.Now).TotalMilliseconds);
            var tempoDeAlarmeNaDataAtual = Java.Lang.JavaSystem.CurrentTimeMillis() + milissegundosParaAlarme;

            // Above API 23, the exact variant that also fires while idle is used; older versions
            // use the plain `Set` call.
            if ((int)Android.OS.Build.VERSION.SdkInt > 23)
            {
                _alarmManager.SetExactAndAllowWhileIdle(Android.App.AlarmType.RtcWakeup, tempoDeAlarmeNaDataAtual, ObterAlarmeReceiverPendingIntent(evento.ID));
            }
            else
            {
                _alarmManager.Set(Android.App.AlarmType.RtcWakeup, tempoDeAlarmeNaDataAtual, ObterAlarmeReceiverPendingIntent(evento.ID));
            }
        }

        /// <summary>
        /// Android matches pending intents by request code and intent filter, not by extras, so the
        /// event ID alone is enough to locate the alarm.
        /// </summary>
        public void CancelarAlarme(int eventoId)
        {
            _alarmManager.Cancel(ObterAlarmeReceiverPendingIntent(eventoId));
        }

        private Android.App.PendingIntent ObterAlarmeReceiverPendingIntent(int id)
            => Android.App.PendingIntent.GetBroadcast(_context, id, _alarmeReceiverIntent, Android.App.PendingIntentFlags.UpdateCurrent | Android.App.PendingIntentFlags.Immutable);
    }

    /// <summary>
    /// Thin factory wrapper: each operation creates its own short-lived `AlarmeDeEventos` or
    /// `NotificacaoDoEvento` with the stored context and boot flag.
    /// </summary>
    public class AlarmeDeEventosService
    {
        private readonly Android.Content.Context _context;
        private readonly bool _isBoot;

        private AlarmeDeEventosService(Android.Content.Context context, bool isBoot)
        {
            _context = context;
            _isBoot = isBoot;
        }

        public static AlarmeDeEventosService Make(Android.Content.Context context, bool isBoot = false)
        {
            return new AlarmeDeEventosService(context, isBoot);
        }

        public void AgendarNotificacoes(int eventoId = 0)
        {
            new AlarmeDeEventos(_context, _isBoot).AgendarNotificacoes(eventoId);
        }

        public void LimparNotificacoes()
        {
            new NotificacaoDoEvento(_context).LimparNotificacoes();
        }

        /// <summary>
        /// Only cancels the pending alarm for the event through `AlarmeDeEventos`; no stored list
        /// is edited here.
        /// </summary>
        public void ExcluirNotificacaoDasPreferencias(int eventoId)
        {
            new AlarmeDeEventos(_context, _isBoot).CancelarAlarme(eventoId);
        }
    }
}
