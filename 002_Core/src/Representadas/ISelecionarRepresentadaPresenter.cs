/*
 * Presenter callback for when the order's representada cannot be accessed.
 */
namespace Core.Representadas
{
    public interface ISelecionarRepresentadaPresenter
    {
        void SemAcessoARepresentadaDoPedido();
    }
}
