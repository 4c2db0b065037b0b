/*
 * Builds a catalog view model through its parameterless constructor, which reads the session's
 * logged company.
 */
namespace Core.Pedidos.CatalogoProdutos
{
    public class CatalogoProdutosViewModelFactory
    {
        public static CatalogoProdutosViewModel Make()
        {
            return new CatalogoProdutosViewModel();
        }
    }
}
