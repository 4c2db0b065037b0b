/*
 * Receives each payment condition with its minimum-value check result and position.
 */
namespace Core.CondicoesDePagamento
{
    public interface IObterCondicoesDePagamentoPresenter
    {
        void ApresentarCondicaoPagamento(ICondicaoPagamento condicaoPagamento, bool valorMinimoValido, int ordem);
    }
}
