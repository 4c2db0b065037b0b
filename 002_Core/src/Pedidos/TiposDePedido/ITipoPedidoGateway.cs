/*
 * Lists order types or loads one by its id.
 */
using System.Collections.Generic;

namespace Core.Pedidos.TiposDePedido
{
    public interface ITipoPedidoGateway
    {
        List<ITipoPedido> ObterTiposDePedido();
        ITipoPedido Obter(int id);
    }
}
