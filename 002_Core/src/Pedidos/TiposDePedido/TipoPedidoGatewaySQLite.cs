/*
 * Reads order types from the local SQLite database. The list skips types flagged Excluido, while
 * Obter fetches by ID regardless of that flag.
 */
namespace Core.Pedidos.TiposDePedido
{
    using System.Collections.Generic;
    using System.Linq;
    using Core.Infraestrutura.Database;

    public class TipoPedidoGatewaySQLite : ITipoPedidoGateway
    {
        public List<ITipoPedido> ObterTiposDePedido()
        {
            return MobileBD.bd.database.Table<TipoPedido>().Where(tipoPedido => tipoPedido.Excluido == false).ToList<ITipoPedido>();
        }

        public ITipoPedido Obter(int id)
        {
            return MobileBD.bd.GetItem<TipoPedido>(id);
        }
    }
}
