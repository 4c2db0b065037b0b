/*
 * Matches an order item by product ID against a fixed set. It hands the set and a product lookup
 * delegate to ProdutoAvaliado for presentation.
 */
using System.Collections.Generic;
using Core.Pedidos;
using Core.Produtos;

namespace Core.PoliticasComerciais.Filtros
{
    public class Produto : Filtro
    {
        private readonly HashSet<int> _produtosIds;
        private readonly ProdutoAvaliado.BuscarProdutosPorListaDeID _buscarProdutosPorListaDeID;

        public Produto(HashSet<int> ids, ProdutoAvaliado.BuscarProdutosPorListaDeID buscarProdutosPorListaDeID)
        {
            _produtosIds = ids;
            _buscarProdutosPorListaDeID = buscarProdutosPorListaDeID;
        }

        public HashSet<int> ProdutosIds => _produtosIds;

        /// <summary>
        /// When the item has an aggregating product, that ID is compared instead of the item's own
        /// ProdutoID.
        /// </summary>
        protected override bool EhSatisfeitoPor(IItemPedido item) => 
            _produtosIds.Contains(item.ProdutoAgregadorId ?? item.ProdutoID);

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new ProdutoAvaliado(this, EhSatisfeitoPor(item), _produtosIds, _buscarProdutosPorListaDeID);
        }
    }
}
