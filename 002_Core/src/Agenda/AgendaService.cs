/*
 * Static entry point for agenda events. Events are read by ID or by filter through EventoGateway,
 * with filtered reads scoped to the company of the current session. Client, collaborator,
 * completion and completed-item requests are handed to other services. Deletion is soft: the event
 * is loaded, flagged and saved again.
 */
using Core.Agenda.Gateways;
using Core.Agenda.Usecases;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;

namespace Core.Agenda
{
    public static class AgendaService
    {
        /// <summary>
        /// Today at midnight minus one second, so the last second of yesterday. The in-day bound
        /// below starts at today's midnight, so the two ranges meet without overlapping.
        /// </summary>
        public static DateTime DataMaximaParaFiltrarEventosAtrasados => DateTime.Today.AddSeconds(-1);
        public static DateTime DataMinimaParaFiltrarEventosEmDiaOuFuturos => DateTime.Today;

        /// <summary>
        /// Any time before today's midnight counts as overdue. For example, yesterday at 23:59 is
        /// overdue, but today at 00:00 is not.
        /// </summary>
        public static bool EhEventoAtrasado(DateTime dataDoEvento)
        {
            return dataDoEvento < DataMinimaParaFiltrarEventosEmDiaOuFuturos;
        }

        public static Evento ObterEvento(int eventoId)
        {
            return EventoGateway.ObterPorID(eventoId);
        }

        public static List<Evento> ObterEventos(FiltroDaAgenda filtro)
        {
            return ObterEventos(Paginacao.MakeInfinito(), filtro);
        }

        public static List<Evento> ObterEventos(Paginacao paginacao, FiltroDaAgenda filtro)
        {
            // Needs a logged-in session, because the company ID is read from
            // Sessao.sessao.EmpresaLogada and passed to the gateway with the filter.
            return EventoGateway.ObterEventos(Sessao.sessao.EmpresaLogada.ID, paginacao, filtro);
        }

        public static void ExcluirEvento(int eventoId)
        {
            // An unknown ID returns silently. A found event keeps its row and is only marked
            // Excluido, then persisted through Evento.Salvar.
            var evento = ObterEvento(eventoId);
            if (evento == null)
                return;

            evento.Excluido = true;
            evento.Salvar();
        }

        public static List<ItemRealizado> ObterRealizados(Paginacao paginacao, FiltroDaAgenda filtro)
        {
            return AtendimentoService.ObterRealizados(paginacao, filtro);
        }

        public static Cliente ObterCliente(Evento evento)
        {
            // ClienteId is optional, so an event without a client yields null and no lookup is
            // made.
            if (evento.ClienteId != null)
                return ClienteService.ObterCliente(evento.ClienteId.Value);

            return null;
        }

        public static Colaborador ObterColaborador(Evento evento)
        {
            return ColaboradorService.ObterColaborador(evento.ColaboradorId);
        }

        public static void RealizarEvento(int eventoId)
        {
            RealizarEventoUsecase.Executar(eventoId);
        }

        public static void Salvar(Evento evento)
        {
            EventoGateway.Salvar(evento);
        }
    }
}
