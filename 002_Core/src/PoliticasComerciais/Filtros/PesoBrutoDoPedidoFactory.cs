/*
 * Builds a gross-weight filter from optional minimum and maximum bounds.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public static class  PesoBrutoDoPedidoFactory
    {
        public static PesoBrutoDoPedido Make(decimal? minimo, decimal? maximo) => new PesoBrutoDoPedido(minimo, maximo);
    }
}
