/*
 * Presenter contract that shows the due-date alert with the days left, or hides it.
 */
namespace Core.Administrativo.AlertaDeVencimento
{
    public interface IExibirAlertaDeVencimentoPresenter
    {
        void ApresentarAlertaDeVencimento(int dias);
        void EsconderAlertaDeVencimento();
    }
}
