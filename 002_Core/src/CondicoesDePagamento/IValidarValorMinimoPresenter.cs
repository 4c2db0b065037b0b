/*
 * Presenter for minimum value checks: lists invalid conditions, answers PossuiErro, and shows an
 * error message.
 */
namespace Core.CondicoesDePagamento
{
    public interface IValidarValorMinimoPresenter
    {
        bool PossuiErro();

        void MostrarMensagemDeErro();

        void ApresentarCondicaoPagamentoInvalida(string nomeCondicaoPagamento, decimal valorMinimo);
    }
}
