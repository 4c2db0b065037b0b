/*
 * Presenter contract showing a title and a message when the flex balance is insufficient.
 */
namespace Core.SaldoFlex.UI.Presenters
{
    public interface ISaldoFlexInsuficientePresenter
    {
        void Apresentar(string titulo, string mensagem);
    }
}
