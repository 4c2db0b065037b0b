/*
 * Contract reading a product's nullable price in a table, or grade-item price rows by aggregator.
 */
using System.Collections.Generic;
using Core.TabelasDePreco;

namespace Core.Produtos
{
    public interface IProdutoTabelaPrecoGateway
    {
        decimal? ObterPrecoDoProdutoNaTabela(int produtoId, int tabelaDePrecoId);

        List<ProdutoTabelaPreco> ObterTabelaPrecosItemGrade(int tabelaPrecoId, int produtoAgregadorId);
    }
}
