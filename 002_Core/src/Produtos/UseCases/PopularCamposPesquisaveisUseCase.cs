/*
 * Fills a product's searchable code, name and observation fields with standardized copies of the
 * originals. Buscar applies the same routine to the search text it compares against them.
 */
using Core.Infraestrutura;

namespace Core.Produtos.UseCases
{
    public static class PopularCamposPesquisaveisUseCase
    {
        public static void Executar(Produto produto)
        {
            produto.CodigoPesquisavel = PadronizarTextoPesquisavelUseCase.Executar(produto.Codigo);
            produto.NomePesquisavel = PadronizarTextoPesquisavelUseCase.Executar(produto.Nome);
            produto.ObservacaoPesquisavel = PadronizarTextoPesquisavelUseCase.Executar(produto.Observacao);
        }
    }
}
