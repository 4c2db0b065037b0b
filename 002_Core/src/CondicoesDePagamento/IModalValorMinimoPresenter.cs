/*
 * Shows a modal naming a payment condition and its minimum value.
 */
namespace Core.CondicoesDePagamento
{
    public interface IModalValorMinimoPresenter
    {
        void Exibir(string nomeCondicaoPagamento, decimal valorMinimo);
    }
}
