using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using App.Droid.Views;
using Core.Clientes;

namespace App.Droid.Clientes
{
    /// <summary>
    /// Customer network ("rede") field of the customer edit screen. The picked network is written
    /// straight into the customer being edited, so saving the customer stores it; the empty option
    /// (Id 0) clears it. When no network is available the field is hidden.
    /// </summary>
    public class CampoSelecionarRedeDoClienteView
    {
        private readonly Activity _activity;
        private readonly Cliente _cliente;
        private readonly RedeDeClientesSelectViewModel _viewModel;
        private SelectView _selectView;
        public AppCompatAutoCompleteTextView AutoCompleteView { get; private set; }
        public LinearLayout SelecionarRedeLayout { get; private set; }

        private CampoSelecionarRedeDoClienteView(Activity activity, Cliente cliente)
        {
            _activity = activity;
            _cliente = cliente;
            _viewModel = new RedeDeClientesSelectViewModel();
        }

        /// <summary>
        /// Views first, then the available networks, then the select (hidden when there is no
        /// network), then the customer's current network.
        /// </summary>
        public static CampoSelecionarRedeDoClienteView Make(Activity activity, Cliente cliente)
        {
            var campoRede = new CampoSelecionarRedeDoClienteView(activity, cliente);
            campoRede.ObterViews();
            campoRede.ObterRedesDisponiveis();
            campoRede.CriaCampoRedes();
            campoRede.ObterRedeJaExistenteNoCliente();
            return campoRede;
        }

        private void ObterViews()
        {
            AutoCompleteView = _activity.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.selecionarRedeCampoSelect);
            SelecionarRedeLayout = _activity.FindViewById<LinearLayout>(Resource.Id.selecionarRedeLayout);
        }

        private void ObterRedesDisponiveis()
        {
            _viewModel.AdicionaNoSelectViewAsRedesDisponiveis();
        }

        private void CriaCampoRedes()
        {
            if (!_viewModel.ExisteRedesDisponiveis())
            {
                SelecionarRedeLayout.Visibility = ViewStates.Gone;
                return;
            }

            SelecionarRedeLayout.Visibility = ViewStates.Visible;
            _selectView = new SelectView(_viewModel, AutoCompleteView, _activity, AtribuirRede);
        }

        private void ObterRedeJaExistenteNoCliente()
        {
            // A network that is no longer available falls back to the empty option.
            _viewModel.SelecionarItemOuDefault(_cliente.RedeID);
            _selectView?.AtribuirTexto();
        }

        private void AtribuirRede(int redeId, string nomeRede)
        {
            _cliente.RedeID = redeId == 0 ? null : redeId;
        }
    }
}
