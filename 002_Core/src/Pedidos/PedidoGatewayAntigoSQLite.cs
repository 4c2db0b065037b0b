/*
 * Fetches an order by id from the device table first. When that lookup gives null, it returns the
 * result of looking the id up among online orders.
 */
using Core.Infraestrutura.Database;

namespace Core.Pedidos
{
    public class PedidoGatewayAntigoSQLite : IPedidoGatewayAntigo
    {
        public PedidoGatewayAntigoSQLite()
        {
        }
        
        public Pedido Obter(int id)
        {
            Pedido pedido = null;
            pedido = MobileBD.bd.GetItem<Pedido>(id);
            if (pedido == null)
            {
                pedido = MobileBD.bd.GetItem<PedidoOnline>(id);
            }

            return pedido;
        }
    }
}
