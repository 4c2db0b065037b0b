/*
 * Static entry points for atendimentos and their links to pedidos. Most calls fill in the
 * logged-in empresa and colaborador from Sessao.sessao, so a session must exist before they run.
 * Creation and linking go to the use-case classes. Reads go to AtendimentoGateway, to the
 * AtendimentoPedido gateway from its factory, or to ResultadoAtendimentoGatewaySQLite. Visit state
 * combines check-out records with the agenda event. Several methods build on
 * ObterAtendimentoPorPedido, which picks one atendimento among those linked to a pedido.
 */
using Flurl.Http;
using Newtonsoft.Json;
using Core.Agenda;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.Atendimentos;
using Core.Infraestrutura.UI;
using Core.Clientes.Atendimentos.Usecases;

namespace Core.Clientes.Atendimentos
{
    public static class AtendimentoService
    {
        public static Atendimento CriarAtendimento(Agenda.Evento evento)
        {
            // An atendimento created from an event needs a client, so events without ClienteId are
            // rejected before anything is saved.
            if (!evento.ClienteId.HasValue)
            {
                throw new InvalidOperationException($"Evento {evento.ID} sem cliente");
            }
            
            // The event's type and id are carried over, and the use case copies that event's
            // description into Motivo.
            return CriarAtendimentoUsecase.Executar(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId, evento.ClienteId.Value, evento.TipoEnum, evento.ID);
        }

        public static Atendimento CriarVisita(int clienteId, int? eventoId = null)
        {
            // Visits start open: the check-in use case clears DataInicio and DataFim, so
            // EhAtendimentoEmAberto stays true until DataFim is set.
            return CriarAtendimentoUsecase.ExecutarCheckInCheckOut(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId, clienteId, eventoId);
        }

        public static void NotificarEventoDeClienteAlterado(int pedidoId)
        {
            // Marks every atendimento link of this pedido as excluded for the logged-in empresa.
            NotificarEventoDeClienteAlteradoUsecase.Executar(Sessao.sessao.EmpresaLogada.ID, pedidoId);
        }

        public static bool PossuiAcessoAoRecursoDeCheckInCheckOut()
        {
            return CheckInCheckOutService.PossuiAcessoAoRecurso();
        }

        public static Atendimento ObterAtendimento(int atendimentoId)
        {
            return AtendimentoGateway.ObterPorId(atendimentoId);
        }

        public static Atendimento ObterAtendimentoPorEvento(int eventoId)
        {
            return AtendimentoGateway.ObterPorEvento(Sessao.sessao.EmpresaLogada.ID, eventoId);
        }

        public static Atendimento ObterAtendimentoPorPedido(int pedidoId)
        {
            // Zero is treated as no pedido and returns null without touching the gateway.
            if (pedidoId == 0)
                return null;

            var idsDosAtendimentosVinculados = AtendimentoPedidoGatewayFactory.Make().ObterAtendimentosVinculadosAoPedido(Sessao.sessao.EmpresaLogada.ID, pedidoId);
            if (idsDosAtendimentosVinculados.None())
                return null;

            // When several atendimentos are linked, the last id in the list returned by the
            // gateway is taken as the current one; for ids [4, 9], atendimento 9 is loaded.
            var idDoAtendimentoAtual = idsDosAtendimentosVinculados.Last();
            return ObterAtendimento(idDoAtendimentoAtual);
        }

        public static bool PedidoPossuiAtendimentoVinculado(int pedidoId)
        {
            return ObterAtendimentoPorPedido(pedidoId) != null;
        }

        /// <summary>
        /// Only the atendimento chosen by ObterAtendimentoPorPedido is checked, so an open
        /// atendimento earlier in the list is not considered.
        /// </summary>
        public static bool PedidoPossuiAtendimentoEmAberto(int pedidoId)
        {
            var atendimento = ObterAtendimentoPorPedido(pedidoId);

            if (atendimento == null)
                return false;

            return EhAtendimentoEmAberto(atendimento);
        }

        /// <summary>
        /// Open means DataFim has no value yet. Records built by CriarAtendimentoUsecase.Executar
        /// get DataFim = now, so they are closed from the start.
        /// </summary>
        private static bool EhAtendimentoEmAberto(Atendimento atendimento)
        {
            return !atendimento.DataFim.HasValue;
        }

        public static List<ItemRealizado> ObterRealizados(Paginacao paginacao, FiltroDaAgenda filtro)
        {
            return AtendimentoGateway.ObterRealizados(Sessao.sessao.EmpresaLogada.ID, paginacao, filtro);
        }

        public static Cliente ObterCliente(Atendimento atendimento)
        {
            return ClienteService.ObterCliente(atendimento.ClienteId);
        }

        public static Colaboradores.Colaborador ObterColaborador(Atendimento atendimento)
        {
            return Colaboradores.ColaboradorService.ObterColaborador(atendimento.ColaboradorId);
        }

        public static int? ObterEventoId(int atendimentoId)
        {
            return ObterAtendimento(atendimentoId)?.EventoId;
        }

        public static List<int> ObterIdsDosAtendimentosVinculadosAoPedido(int pedidoId)
        {
            return AtendimentoPedidoGatewayFactory.Make().ObterAtendimentosVinculadosAoPedido(Sessao.sessao.EmpresaLogada.ID, pedidoId);
        }

        public static List<int> ObterIdsDosAtendimentosVinculadosAoPedidoParaSincronizacao(int pedidoId)
        {
            return ObterIdsDosAtendimentosVinculadosAoPedidoParaSincronizacaoUsecase.Executar(Sessao.sessao.EmpresaLogada.ID, pedidoId);
        }

        public static List<int> ObterIdsDosPedidosVinculados(int atendimentoId)
        {
            return AtendimentoPedidoGatewayFactory.Make().ObterPedidosVinculados(Sessao.sessao.EmpresaLogada.ID, atendimentoId);
        }

        /// <summary>
        /// A null id returns null without a query; a non-null id is loaded by primary key.
        /// </summary>
        public static ResultadoAtendimento ObterResultado(int? resultadoAtendimentoId)
        {
            if (resultadoAtendimentoId == null)
                return null;

            return new ResultadoAtendimentoGatewaySQLite().ObterPorID(resultadoAtendimentoId.Value);
        }

        public static List<ResultadoAtendimento> ObterResultados()
        {
            return new ResultadoAtendimentoGatewaySQLite().ObterResultados(Sessao.sessao.EmpresaLogada.ID);
        }

        /// <summary>
        /// No atendimento for the event means the visit has only been scheduled.
        /// </summary>
        public static SituacaoDaVisita ObterSituacaoDaVisita(int eventoId)
        {
            var atendimento = ObterAtendimentoPorEvento(eventoId);

            if (atendimento == null)
            {
                return SituacaoDaVisita.VisitaProgramada;
            }

            return ObterSituacaoDaVisita(atendimento);
        }

        public static SituacaoDaVisita ObterSituacaoDaVisita(Atendimento atendimento)
        {
            // A check-out makes the visit done regardless of the event. Failing that, the linked
            // agenda event's Realizado flag decides, and anything else counts as started.
            if (CheckInCheckOutService.AtendimentoPossuiCheckOut(atendimento.ID))
            {
                return SituacaoDaVisita.VisitaRealizada;
            }
            else if (atendimento.EventoId.HasValue)
            {
                if (AgendaService.ObterEvento(atendimento.EventoId.Value).Realizado)
                {
                    return SituacaoDaVisita.VisitaRealizada;
                }
            }
            
            return SituacaoDaVisita.VisitaIniciada;
        }

        public static AtendimentoPedido ObterVinculoComPedido(int atendimentoPedidoId)
        {
            return AtendimentoPedidoGatewayFactory.Make().ObterPorID(atendimentoPedidoId);
        }

        public static AtendimentoPedido ObterVinculoComPedido(int atendimentoId, int pedidoId)
        {
            return ObterVinculoComPedidoUsecase
                .Executar(Sessao.sessao.EmpresaLogada.ID, atendimentoId, pedidoId);
        }

        /// <summary>
        /// Does nothing when the atendimento is missing or has no event; otherwise the event is
        /// marked realizado in the agenda.
        /// </summary>
        public static void RealizarEventoDoAtendimento(int atendimentoId)
        {
            var atendimento = AtendimentoService.ObterAtendimento(atendimentoId);
            int? eventoId = atendimento?.EventoId;

            if (eventoId == null)
                return;

            eventoId = atendimento.EventoId;
            AgendaService.RealizarEvento(eventoId.Value);
        }

        public static void Salvar(Atendimento atendimento)
        {
            AtendimentoGateway.Salvar(atendimento);
        }

        public static void TrocarIdDoPedidoOfflinePeloOnline(int pedidoIdOffline, int pedidoIdOnline)
        {
            // Replaces pedidoIdOffline with pedidoIdOnline in the stored links of the logged-in
            // empresa.
            AtendimentoPedidoGatewayFactory.Make().TrocarIdDoPedidoOfflinePeloOnline(Sessao.sessao.EmpresaLogada.ID, pedidoIdOffline, pedidoIdOnline);
        }

        /// <summary>
        /// Returns the id of the existing link when there is one; otherwise the use case validates
        /// both sides and creates the link.
        /// </summary>
        public static int VincularPedido(int atendimentoId, int pedidoId)
        {
            return VincularPedidoUsecase.Executar(Sessao.sessao.EmpresaLogada.ID, atendimentoId, pedidoId);
        }

        /// <summary>
        /// A missing atendimento counts as having no recorded result.
        /// </summary>
        public static bool PossuiRegistroDeResultadoAtendimento(int atendimentoId)
        {
            var atendimento = ObterAtendimento(atendimentoId);

            if (atendimento == null)
                return false;

            return atendimento.ResultadoId != null;
        }
    }
}
