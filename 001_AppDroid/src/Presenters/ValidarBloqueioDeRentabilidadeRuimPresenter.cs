/*
 * Keeps a one-shot flag for the poor-profitability block.
 * ApresentarMensagemDeErroDeBloqueioDeRentabilidadeRuim sets it, and callers poll
 * ExibirMensagemErro. ObterMensagemErro returns the localized text and clears the flag, so each
 * report is shown once.
 */
using Android.App;
using Core.Pedidos.Rentabilidade;

namespace App.Droid.Presenters
{
    internal class ValidarBloqueioDeRentabilidadeRuimPresenter : IValidarBloqueioDeRentabilidadeRuimPresenter
    {
        private bool exibirMensagem;

        private Activity activity;

        public ValidarBloqueioDeRentabilidadeRuimPresenter(Activity activity)
        {
            this.activity = activity;
        }

        public void ApresentarMensagemDeErroDeBloqueioDeRentabilidadeRuim()
        {
            exibirMensagem = true;
        }

        public bool ExibirMensagemErro()
        {
            return exibirMensagem;
        }

        public string ObterMensagemErro()
        {
            // Cleared before returning, so a second ExibirMensagemErro call reports false until
            // the block is signalled again.
            exibirMensagem = false;
            return string.Format(activity.Resources.GetString(Resource.String.pedido_nao_confirmado_com_rentabilidade_ruim));
        }
    }
}
