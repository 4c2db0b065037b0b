/*
 * Keeps the payment condition name and minimum from the last ApresentarCondicaoPagamentoInvalida
 * call, and later shows them in the modal presenter or tests them for an error. Nothing here
 * resets them, and calling MostrarMensagemDeErro first passes null and 0.
 */
using System;

namespace Core.CondicoesDePagamento
{
    public class ValidarValorMinimoPresenterShared : IValidarValorMinimoPresenter
    {
        private IModalValorMinimoPresenter modalValorMinimo;

        private string nomeCondicaoPagamento;
        private decimal valorMinimo;

        public ValidarValorMinimoPresenterShared(IModalValorMinimoPresenter modalValorMinimo)
        {
            this.modalValorMinimo = modalValorMinimo;
        }

        public void ApresentarCondicaoPagamentoInvalida(string nomeCondicaoPagamento, decimal valorMinimo)
        {
            this.nomeCondicaoPagamento = nomeCondicaoPagamento;
            this.valorMinimo = valorMinimo;
        }

        public void MostrarMensagemDeErro()
        {
            modalValorMinimo.Exibir(nomeCondicaoPagamento, valorMinimo);
        }

        public bool PossuiErro()
        {
            // Example: ("X", 150) reports an error, while an empty name or a minimum of 0 does
            // not, even after ApresentarCondicaoPagamentoInvalida was called.
            return !String.IsNullOrEmpty(nomeCondicaoPagamento) && valorMinimo != 0;
        }
    }
}
