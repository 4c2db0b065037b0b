/*
 * Loads an order's whole status history as a list, or only its current entry, by order id.
 */
using System.Collections.Generic;

namespace Core.Pedidos.HistoricosDeStatus
{
    public interface IHistoricoStatusPedidoGateway
    {
        List<IHistoricoStatusPedido> ObterListaHistoricoStatusDoPedido(int pedidoId);
        IHistoricoStatusPedido ObterHistoricoStatusAtualDoPedido(int pedidoId);
    }
}
