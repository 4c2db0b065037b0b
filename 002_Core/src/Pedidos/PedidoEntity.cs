/*
 * Sums the quantity already ordered for one product across the order's items, matched by product
 * id. Any exception during the query, such as null items, yields zero.
 */
using System;
using System.Linq;

namespace Core.Pedidos
{
    public class PedidoEntity
    {
        private readonly IPedido _pedido;

        public PedidoEntity(IPedido pedido)
        {
            _pedido = pedido;
        }

        public decimal QuantidadeProdutoJaAdicionado(Produtos.IProduto produto)
        {
            try
            {
                return _pedido.Itens.Where(item => item.ProdutoID == produto.ID).Sum(item => item.Quantidade);
            }
            catch (Exception)
            {
                return decimal.Zero;

            }
        }
    }
}
