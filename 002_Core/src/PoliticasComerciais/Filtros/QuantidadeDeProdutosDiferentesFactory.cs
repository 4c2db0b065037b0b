/*
 * Creates a QuantidadeDeProdutosDiferentes filter, passing the optional minimum and maximum
 * through unchanged.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDeProdutosDiferentesFactory
    {
        static public QuantidadeDeProdutosDiferentes Make(decimal? minimo = null, decimal? maximo = null)
        {
            return new QuantidadeDeProdutosDiferentes(minimo, maximo);
        }
    }
}
