/*
 * Builds the result panel for completed agenda items, from either an Atendimento or an
 * ItemRealizado. Both paths gather the result name, the description, whether a visit had a
 * check-in, and the most recent linked order. They rely on the same service calls, so a change to
 * one overload usually needs the same change in the other.
 */
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Pedidos;
using Core.Roteirizacao.UseCases;
using System.Linq;

namespace Core.Agenda.UI
{
    public sealed class AgendaController
    {
        #region Resultados
        public static ResultadoViewState ObterResultadoViewState(Atendimento atendimento)
        {
            // An unknown or missing result id produces an empty name instead of null.
            var resultado = AtendimentoService.ObterResultado(atendimento.ResultadoId)?.Nome ?? string.Empty;
            
            // The check-in lookup runs only for visits, because && short-circuits for every other
            // type.
            var houveCheckInEmVisita = atendimento.TipoEnum == TiposDeEventoEnum.Visita &&
                CheckInCheckOutService.PossuiCheckIn(atendimento.ID);

            return new ResultadoViewState(resultado, atendimento.Descricao, houveCheckInEmVisita,
                ObterPedidoViewState(atendimento));
        }
        
        static ItemRealizadoPedidoViewState ObterPedidoViewState(Atendimento atendimento)
        {
            // The last linked order id is taken. With no linked orders LastOrDefault gives 0,
            // which is then passed to ObterPedidoOuNulo.
            var idDoPedido = AtendimentoService.ObterIdsDosPedidosVinculados(atendimento.ID).LastOrDefault();
            var pedido = PedidoService.ObterPedidoOuNulo(idDoPedido);
            
            // With no order found the result carries a null order view state. Otherwise the
            // order's status id is cast directly to StatusDoPedido.
            return pedido == null
                ? null
                : new ItemRealizadoPedidoViewState(pedido.ID, (StatusDoPedido)pedido.StatusPedido.id, pedido.Numero);
        }

        public static ResultadoViewState ObterResultadoViewState(ItemRealizado realizado)
        {
            // Items whose Entidade is 2 get an empty result with no check-in and no order, and no
            // service is queried for them.
            if (realizado.Entidade == 2)
            {
                return new ResultadoViewState("", "", false, null);
            }

            var resultado = AtendimentoService.ObterResultado(realizado.ResultadoId)?.Nome ?? string.Empty;
            
            var houveCheckInEmVisita = realizado.TipoEnum == TiposDeEventoEnum.Visita && CheckInCheckOutService.PossuiCheckIn(realizado.Id);

            return new ResultadoViewState(resultado, realizado.Descricao, houveCheckInEmVisita, ObterPedidoViewState(realizado));
        }

        static ItemRealizadoPedidoViewState ObterPedidoViewState(ItemRealizado realizado)
        {
            var idDoPedido = AtendimentoService.ObterIdsDosPedidosVinculados(realizado.Id).LastOrDefault();
            var pedido = PedidoService.ObterPedidoOuNulo(idDoPedido);

            return pedido == null
                ? null
                : new ItemRealizadoPedidoViewState(pedido.ID, (StatusDoPedido)pedido.StatusPedido.id, pedido.Numero);
        }
        #endregion Resultados
    }
}
