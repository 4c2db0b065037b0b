/*
 * Creates a QuantidadeDoPedido filter with the given optional minimum and maximum.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoPedidoFactory
    {
        static public QuantidadeDoPedido Make(decimal? minimo = null, decimal? maximo = null)
        {
            return new QuantidadeDoPedido(minimo, maximo);
        }
    }
}
