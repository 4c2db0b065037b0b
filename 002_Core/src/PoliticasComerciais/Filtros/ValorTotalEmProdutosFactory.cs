/*
 * Builds a product-total filter with optional bounds; with no bounds, every order passes.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class ValorTotalEmProdutosFactory
    {
        public static ValorTotalEmProdutos Make(decimal? minimo = null, decimal? maximo = null)
        {
            return new ValorTotalEmProdutos(minimo, maximo);
        }
    }
}
