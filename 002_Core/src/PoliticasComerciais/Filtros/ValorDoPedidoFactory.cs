/*
 * Builds an order-total filter with optional bounds; omitting both gives a filter every order
 * passes.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class ValorDoPedidoFactory
    {
        public static ValorDoPedido Make(decimal? minimo = null, decimal? maximo = null)
        {
            return new ValorDoPedido(minimo, maximo);
        }
    }
}
