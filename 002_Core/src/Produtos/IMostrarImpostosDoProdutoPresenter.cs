/*
 * Shows the product's taxes as a single string, or hides them.
 */
namespace Core.Produtos
{
    public interface IMostrarImpostosDoProdutoPresenter
    {
        void MostrarImpostos(string impostos);
        void EsconderImpostos();
    }
}
