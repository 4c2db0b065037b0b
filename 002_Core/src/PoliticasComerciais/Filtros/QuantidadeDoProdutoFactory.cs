/*
 * Creates a QuantidadeDoProduto filter, forwarding the optional minimum and maximum bounds.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoProdutoFactory
    {
        static public QuantidadeDoProduto Make(decimal? minimo = null, decimal? maximo = null)
        {
            return new QuantidadeDoProduto(minimo, maximo);
        }
    }
}
