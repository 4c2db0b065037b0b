/*
 * Removes all online item rows whose pedido_id equals the given online order's ID, in one SQL
 * statement.
 */
using Core.Infraestrutura.Database;

namespace Core.Pedidos
{
    public class ItemPedidoOnlineGatewaySQLite
    {
        public void DeletarItensDoPedido(PedidoOnline pedidoOnline)
        {
            var sql = "DELETE FROM pedidos_itempedidoonline WHERE pedido_id = ?";
            MobileBD.bd.database.Execute(sql, pedidoOnline.ID);
        }
    }
}
