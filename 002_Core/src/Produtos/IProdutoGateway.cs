/*
 * Contract for product queries: free-text search within a representada, lookups by one or many
 * ids, replenishment lists per client, lookups by aggregator product, last-purchase info and
 * images.
 */
using System.Collections.Generic;
using Core.Categorias;
using Core.Representadas;

namespace Core.Produtos
{
    public interface IProdutoGateway
    {
        /// <summary>
        /// Only representada and pesquisa are required; the filter defaults to null, ordering to
        /// the single OrdenacaoDeProdutos value, and the limit and paging arguments to zero.
        /// </summary>
        IEnumerable<Produto> Buscar(
            Representada representada,
            string pesquisa,
            FiltroDeCategorias buscaPorCategoria = null,
            OrdenacaoDeProdutos ordenacao = OrdenacaoDeProdutos.PorCodigoENomeDoProduto, 
            int limiteDeProdutos = 0,
            int paginaAtual = 0, 
            int qtdeDeRegistroPorPagina = 0);

        Produto BuscarPorID(int produtoID);

        IEnumerable<Produto> BuscarProdutosParaReposicao(int representadaID, int clienteID);

        /// <summary>
        /// Same as the two-argument overload, plus a category filter.
        /// </summary>
        IEnumerable<Produto> BuscarProdutosParaReposicao(int representadaID, int clienteID, FiltroDeCategorias filtro);

        IEnumerable<Produto> BuscarProdutosPorID(IEnumerable<int> produtoIDs);

        IEnumerable<Produto> BuscarProdutosDaGradePorID(IEnumerable<int> produtoIDs);

        IEnumerable<Produto> BuscarProdutosSomenteComSaldoEstoquePorProdutoAgregadorId(int produtoAgregadorId);

        InformacoesDaUltimaCompra ObterInformacoesDaUltimaCompraDoItem(int clienteID, int representadaID, int produtoID);

        IEnumerable<ImagemProduto> BuscarImagens(int produtoID, bool somentePrincipal);
    }
}
