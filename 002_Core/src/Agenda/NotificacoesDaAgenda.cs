/*
 * Builds the agenda notifications for one collaborator. It fetches that collaborator's events from
 * today onward, decides whether each event can still be notified, and computes when the
 * notification fires and what it says. The clock, the event source and the client lookup are held
 * as delegates, so callers can substitute them. Make fills any that are missing with DateTime.Now,
 * the SQLite client gateway and the event gateway. An event whose time is exactly midnight counts
 * as all-day, and that choice drives the timing and the wording of every notification method.
 */
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;

namespace Core.Agenda
{
    public class NotificacoesDaAgenda
    {
        /// <summary>
        /// Delegate signatures for the three replaceable dependencies; the filter is optional, so a
        /// source may be called with the agenda filter or without one.
        /// </summary>
        public delegate List<Evento> ObterEventosProgramadosDelegate(int empresaId, FiltroDaAgenda filtro = null);
        public delegate DateTime ObterDiaEHoraAtualDelegate();
        public delegate Cliente ObterClientePorIdDelegate(int clienteId);

        private readonly ObterEventosProgramadosDelegate _obterEventosProgramados;
        private readonly ObterDiaEHoraAtualDelegate _obterDiaEHoraAtual;
        private readonly ObterClientePorIdDelegate _obterClientePorId;

        #region Constructors
        private NotificacoesDaAgenda(
            ObterEventosProgramadosDelegate obterEventosProgramados,
            ObterDiaEHoraAtualDelegate obterDiaEHoraAtual,
            ObterClientePorIdDelegate obterClientePorId)
        {
            _obterEventosProgramados = obterEventosProgramados;
            _obterDiaEHoraAtual = obterDiaEHoraAtual;
            _obterClientePorId = obterClientePorId;
        }

        /// <summary>
        /// Each null argument falls back to its default, so Make() with no arguments reads the real
        /// database and the system clock. Tests can pass fixed delegates instead.
        /// </summary>
        public static NotificacoesDaAgenda Make(
            ObterEventosProgramadosDelegate obterEventosProgramados = null,
            ObterDiaEHoraAtualDelegate obterDiaEHoraAtual = null,
            ObterClientePorIdDelegate obterClientePorId = null)
        {
            DateTime ObterDiaEHoraAtual() => DateTime.Now;

            // The default client gateway is created once per Make, and its ObterPorID method is
            // kept bound to that instance.
            var obterClientePorIdDelegate = obterClientePorId ?? ClienteGatewaySQLiteFactory.Make().ObterPorID;
            // The default source asks for infinite pagination, so one call returns every matching
            // event rather than a page.
            var obterEventosProgramadosDelegate =
                obterEventosProgramados ??
                new ObterEventosProgramadosDelegate((empresa, filtro) =>
                   Gateways.EventoGateway.ObterEventos(empresa, Paginacao.MakeInfinito(), filtro));

            return new NotificacoesDaAgenda(obterEventosProgramadosDelegate,
                obterDiaEHoraAtual ?? ObterDiaEHoraAtual, obterClientePorIdDelegate);
        }

        #endregion constructors

        public List<Evento> BuscarEventos(int empresaId, int colaboradorId)
        {
            // DateTime.Today is midnight, so every event of the current day is included, even ones
            // already past. Only events where this collaborator is responsible are included.
            var filtro = new FiltroDaAgenda
            {
                DataInicio = DateTime.Today,
                IdDosResponsaveis = new List<int> { colaboradorId }
            };

            return _obterEventosProgramados(empresaId, filtro);
        }

        /// <summary>
        /// An all-day activity can still be notified until 09:00 of its own day; a timed one
        /// only while more than one hour remains, e.g. an event at 14:00 checked at 12:59 passes,
        /// at 13:00 it does not.
        /// </summary>
        public bool NaoPassouDaHoraDaNotificacao(Evento evento) => EventoEhDiaInteiro(evento) ?
                _obterDiaEHoraAtual() < evento.DataEvento.AddHours(9) :
                (evento.DataEvento.Subtract(_obterDiaEHoraAtual()).TotalHours > 1);

        /// <summary>
        /// A timed event at 14:00 is notified at 13:00. An all-day event, stored at 00:00, is
        /// notified at 09:00 of the same day.
        /// </summary>
        public DateTime ObterDataDaNotificacao(Evento evento) => EventoEhDiaInteiro(evento) ?
            evento.DataEvento.AddHours(9) :
            evento.DataEvento.AddHours(-1);

        /// <summary>
        /// All-day events read as the activity title followed by "hoje". Timed ones append the
        /// event's hour and minute, formatted by Formatacao.Hora.
        /// </summary>
        public string ObterMensagemDaNotificacao(Evento evento) => EventoEhDiaInteiro(evento) ?
                $"{TituloAtividadePorExtenso(evento)} hoje" :
                $"{TituloAtividadePorExtenso(evento)} às {Formatacao.Hora(evento.DataEvento.Hour, evento.DataEvento.Minute)}";

        string TituloAtividadePorExtenso(Evento evento)
        {
            // A missing ClienteId is looked up as id 0. Whenever the lookup yields no client, the
            // title falls back to the type name alone.
            var cliente = _obterClientePorId(evento.ClienteId ?? 0);
            if (cliente != null)
            {
                return evento.TipoEnum switch
                {
                    TiposDeEventoEnum.Ligacao => $"Ligar para {cliente.Nome}",
                    TiposDeEventoEnum.Visita => $"Visitar {cliente.Nome}",
                    TiposDeEventoEnum.Email => $"E-mail para {cliente.Nome}",
                    TiposDeEventoEnum.Whatsapp => $"WhatsApp para {cliente.Nome}",
                    TiposDeEventoEnum.Skype => $"Skype com {cliente.Nome}",
                    _ => $"Atividade em {cliente.Nome}"
                };
            }
            else
            {
                // Without a client, Outros becomes the generic "Atividade" and every other type
                // shows its display name from ObterNome.
                return evento.TipoEnum switch
                {
                    TiposDeEventoEnum.Outros => $"Atividade",
                    _ => evento.TipoEnum.ObterNome().ToString()
                };
            }
        }

        /// <summary>
        /// True only when the time of day is exactly zero, so a timed event scheduled for 00:00 is
        /// indistinguishable from an all-day one.
        /// </summary>
        public static bool EventoEhDiaInteiro(Evento evento) => evento.DataEvento == evento.DataEvento.Date;

    }

    /// <summary>
    /// Portuguese display names for event types, used in notification titles and in the detail type
    /// field. Any value not listed maps to "Desconhecido".
    /// </summary>
    public static class TiposDeEventoEnumExtensions
    {
        public static string ObterNome(this TiposDeEventoEnum @this) =>
            @this switch
            {
                TiposDeEventoEnum.Visita => "Visita",
                TiposDeEventoEnum.Ligacao => "Ligação",
                TiposDeEventoEnum.Email => "E-mail",
                TiposDeEventoEnum.Whatsapp => "WhatsApp",
                TiposDeEventoEnum.Skype => "Skype",
                TiposDeEventoEnum.Outros => "Outros",
                TiposDeEventoEnum.TarefaWeb => "Tarefa Web",
                _ => "Desconhecido",
            };

    }
}
