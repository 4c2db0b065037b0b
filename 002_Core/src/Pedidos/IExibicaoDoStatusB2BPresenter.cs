/*
 * Shows the B2B status as concluded or open, or hides it.
 */
namespace Core.Pedidos
{
    public interface IExibicaoDoStatusB2BPresenter
    {
        void MostrarStatusB2BConcluido();
        void MostrarStatusB2BEmAberto();
        void EsconderStatusB2B();
    }
}
