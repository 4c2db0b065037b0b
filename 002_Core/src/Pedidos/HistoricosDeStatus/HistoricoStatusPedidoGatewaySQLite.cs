/*
 * Reads an order's status history from the local SQLite table through MobileBD.bd.database, newest
 * entry first.
 */
namespace Core.Pedidos.HistoricosDeStatus
{
    using Core.Infraestrutura.Database;
    using System.Collections.Generic;
    using System.Linq;

    public class HistoricoStatusPedidoGatewaySQLite : IHistoricoStatusPedidoGateway
    {
        /// <summary>
        /// Returns every history entry of the order sorted by DataCriacao descending. An order with
        /// no history gives an empty list, not null.
        /// </summary>
        public List<IHistoricoStatusPedido> ObterListaHistoricoStatusDoPedido(int pedidoId)
        {
            List<IHistoricoStatusPedido> listaHistorico = 
                MobileBD.bd.database.Table<HistoricoStatusPedido>()      
                .Where(x => x.PedidoId == pedidoId)
                .OrderByDescending(x => x.DataCriacao)
                .ToList<IHistoricoStatusPedido>();

            return listaHistorico;
        }

        /// <summary>
        /// Takes the first row of the same newest-first query, so the entry with the latest
        /// DataCriacao counts as current. The result is null when the order has no history, and
        /// ties on DataCriacao leave the choice to the database.
        /// </summary>
        public IHistoricoStatusPedido ObterHistoricoStatusAtualDoPedido(int pedidoId)
        {
            IHistoricoStatusPedido status =
                MobileBD.bd.database.Table<HistoricoStatusPedido>()
                .Where(x => x.PedidoId == pedidoId)
                .OrderByDescending(x => x.DataCriacao)
                .FirstOrDefault();

            return status;
        }
    }
}
