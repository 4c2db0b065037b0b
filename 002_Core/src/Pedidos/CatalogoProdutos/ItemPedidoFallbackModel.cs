/*
 * Plain data holder for an order item's quantity, price table, prices, ST rate and seller
 * adjustments; the list and the text start empty, not null.
 */
using System;
using System.Collections.Generic;

namespace Core.Pedidos.CatalogoProdutos
{
    public class ItemPedidoFallbackModel
    {
        public decimal Quantidade;
        public int TabelaPrecoId;
        public decimal ProdutoPrecoTabela;
        public decimal PrecoFinal;
        public decimal AliquotaST;
        public List<decimal> DescontosEAcrescimosDoVendedor = new List<decimal>();
        public string InformacoesAdicionais = String.Empty;
    }
}
