/*
 * Reads and saves order items for one account through the shared MobileBD database. Item lookup
 * tries the Pedido table first and falls back to PedidoOnline, while the price-filter query scopes
 * rows by the account ID given at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Pedidos
{
    public class ItemPedidoGatewaySQLite : IItemPedidoGateway
    {
        readonly int contaID;

        public ItemPedidoGatewaySQLite(int contaID)
        {
            this.contaID = contaID;
        }

        public List<IItemPedido> BuscarItensDoPedido(int pedidoID)
        {
            // An ID of 0 returns an empty list without touching the database.
            if (pedidoID == 0)
            {
                return new List<IItemPedido>();
            }

            Pedido pedido = null;
            pedido = MobileBD.bd.GetItem<Pedido>(pedidoID);

            if (pedido != null)
            {
                return pedido.Itens.ToList<IItemPedido>();
            }

            // Only reached when no Pedido has this ID; an ID matching neither type yields an empty
            // list.
            pedido = MobileBD.bd.GetItem<PedidoOnline>(pedidoID);
            if (pedido != null)
            {
                return pedido.Itens.ToList<IItemPedido>();
            }
            else
            {
                return new List<IItemPedido>();
            }
        }

        public List<IItemPedido> BuscarItensExcetoAquelesQueTiveramPrecoLiquidoAlteradoManualmente(int pedidoID)
        {
            // Keeps non-deleted items whose final price still equals the table price, or that
            // carry a non-empty integration discount; COALESCE makes a NULL discount count as
            // empty.
            var sql = @"
                SELECT *
                FROM pedidos_itempedido
                WHERE empresa_id = ?
                      AND pedido_id = ?
                      AND excluido = 0
                      AND (preco_final = produto_preco_tabela 
                           OR COALESCE(descontos_integracao, '') <> '');";

            // Order must match the placeholders: empresa_id first, then pedido_id.
            var parameters = new List<object>() { contaID, pedidoID };

            return MobileBD.bd.database.Query<ItemPedido>(sql, parameters.ToArray()).Cast<IItemPedido>().ToList();
        }

        /// <summary>
        /// The `as` cast yields null for any IItemPedido that is not an ItemPedido, such as
        /// ItemPedidoStruct.
        /// </summary>
        public void Salvar(IItemPedido item)
        {
            (item as ItemPedido).Salvar();
        }
    }
}
