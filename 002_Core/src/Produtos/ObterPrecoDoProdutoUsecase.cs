/*
 * Computes a product's price under a price table and then rounds it with the PrecoTabela field's
 * rules. Table ID 0 uses the product's own PrecoTabela. Otherwise the table Tipo decides: "A" adds
 * a percentage, "D" subtracts one, and "P" reads a table-specific price through the gateway. Any
 * other type yields 0.
 */
using Core.CasasDecimais;
using Core.TabelasDePreco;

namespace Core.Produtos
{
    public class ObterPrecoDoProdutoUsecase
    {
        private readonly IProdutoTabelaPrecoGateway _produtoTabelaPrecoGateway;

        public ObterPrecoDoProdutoUsecase(IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway)
        {
            _produtoTabelaPrecoGateway = produtoTabelaPrecoGateway;
        }

        public decimal Executar(IProduto produto, ITabelaPreco tabelaDePreco)
        {
            var precoDoProduto = ObterPrecoDoProdutoNaoArredondado(produto, tabelaDePreco);
            return CamposDoProduto.PrecoTabela.Arredondar(precoDoProduto);
        }
        
        private decimal ObterPrecoDoProdutoNaoArredondado(IProduto produto, ITabelaPreco tabelaDePreco)
        {
            // The ID check runs first, so table 0 uses the base price whatever its Tipo says.
            if (EhTabelaPadrao(tabelaDePreco.ID)) 
                return produto.PrecoTabela;

            if (TabelaEhDoTipoAcrescimo(tabelaDePreco.Tipo))
                return ObterValorComAcrescimo(produto.PrecoTabela, tabelaDePreco.Acrescimo);

            if (TabelaEhDoTipoDesconto(tabelaDePreco.Tipo))
                return ObterValorComDescontos(produto.PrecoTabela, tabelaDePreco.Desconto);

            if (TabelaEhDoTipoLivre(tabelaDePreco.Tipo))
                return _produtoTabelaPrecoGateway.ObterPrecoDoProdutoNaTabela(produto.ID, tabelaDePreco.ID).GetValueOrDefault();

            return 0;
        }

        private static decimal ObterValorComAcrescimo(decimal precoTabela, decimal? acrescimo)
        {
            // Example: price 100 with acrescimo 10 gives 100 + 100 × 0.10 = 110; a null acrescimo
            // leaves 100.
            return precoTabela + (precoTabela * (acrescimo.GetValueOrDefault() / 100));
        }

        private static decimal ObterValorComDescontos(decimal precoTabela, decimal? desconto)
        {
            // Example: price 100 with desconto 10 gives 90; a desconto above 100 makes the result
            // negative.
            return precoTabela - (precoTabela * (desconto.GetValueOrDefault() / 100));
        }

        private static bool EhTabelaPadrao(int tabelaDePrecoId)
        {
            return tabelaDePrecoId == 0;
        }

        private static bool TabelaEhDoTipoAcrescimo(string tipoDaTabela)
        {
            return tipoDaTabela == "A";
        }

        private static bool TabelaEhDoTipoDesconto(string tipoDaTabela)
        {
            return tipoDaTabela == "D";
        }

        private static bool TabelaEhDoTipoLivre(string tipoDaTabela)
        {
            return tipoDaTabela == "P";
        }
    }
}
