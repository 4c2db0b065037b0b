using Core.Pedidos;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    /// <summary>
    /// Evaluated rules grouped by order item id, so rules from several threads can be added to the
    /// same map.
    /// </summary>
    public class ItemPedidoRegrasAvaliadas : ConcurrentDictionary<int, List<RegraAvaliada>>
    {
        /// <summary>
        /// Quando o item é novo, retorna somente as regras avaliadas do produto do item.
        /// </summary>
        public List<RegraAvaliada> this[IItemPedido item]
        {
            get
            {
                // A new item is looked up by its own id and then narrowed to its product, since
                // another product's rules can sit under the same id.
                if (item.IsNovoRegistro())
                {
                    return ObterRegrasAvaliadasDoProdutoDoItemCatalogo(item.Produto.ID, item.ID);
                }

                // A missing id gives an empty list rather than throwing.
                if (!ContainsKey(item.ID))
                {
                    return new List<RegraAvaliada>();
                }

                return this[item.ID];
            }
        }

        public bool PossuiRegrasAvaliadasDoItemPedido(IItemPedido item)
        {
            if (item.IsNovoRegistro())
            {
                return PossuiProdutoDoItemCatalogo(item.Produto.ID, item.ID);
            }
            return ContainsKey(item.ID);
        }

        /// <summary>
        /// True only when some rule stored under this item id belongs to the given product.
        /// </summary>
        private bool PossuiProdutoDoItemCatalogo(int produtoId, int itemPedidoId)
        {
            if (!ContainsKey(itemPedidoId))
            {
                return false;
            }

            return base[itemPedidoId].Any(regraAvaliada => regraAvaliada.ItemPedido.Produto.ID == produtoId);
        }

        private List<RegraAvaliada> ObterRegrasAvaliadasDoProdutoDoItemCatalogo(int produtoId, int itemPedidoId)
        {
            if (!ContainsKey(itemPedidoId))
            {
                return new List<RegraAvaliada>();
            }

            return base[itemPedidoId]
                .Where(regraAvaliada => regraAvaliada.ItemPedido.Produto.ID == produtoId)
                .ToList();
        }

        /// <summary>
        /// Retorna somente as regras que foram Aplicadas no item do pedido, (leia-se, as regras que estão na lista de regra de item de pedido).
        /// </summary>
        public IEnumerable<RegraAvaliada> ObterSomenteAplicadas(IItemPedido itemPedido)
        {
            // Holds the ids of the rules on the item's applied list. Contains runs over this
            // sequence again for every evaluated rule.
            var idsDasRegrasAplicadas = itemPedido.RegrasItemPedidoPolitica.Select(r => r.RegraID);
            return this[itemPedido].Where(regraAvaliada => idsDasRegrasAplicadas.Contains(regraAvaliada.Regra.RegraId));
        }

        /// <summary>
        /// Retorna somente as regras que foram Aplicadas em cada item do pedido, (leia-se, as regras que estão na lista de regra de item de pedido).
        /// </summary>
        public IEnumerable<RegraAvaliada> ObterSomenteAplicadas(IPedido pedido)
        {
            // One item's rules can repeat across items; callers that need distinct rules must
            // dedupe.
            return pedido.Itens.SelectMany(ObterSomenteAplicadas);
        }

        public void AdicionarRegras(List<RegraAvaliada> regrasAvaliadas)
        {
            foreach (RegraAvaliada regraAvaliada in regrasAvaliadas)
            {
                AdicionarRegra(regraAvaliada);
            }
        }

        public void AdicionarRegra(RegraAvaliada regraAvaliada)
        {
            int itemPedidoId = regraAvaliada.ItemPedido.ID;
            // The update builds a new list rather than changing the stored one, so a list already
            // handed out is not mutated by a later add.
            this.AddOrUpdate(itemPedidoId,
                new List<RegraAvaliada> {regraAvaliada},
                (_, regras) => regras
                    .Append(regraAvaliada)
                    .ToList()
            );
        }
    }
}
