/*
 * Client list activity built on ListagemActivity, with static entry points for plain listing, the
 * navigation flow and agenda selection. When opened to select a client for an order, blocked
 * clients are grayed and tapping one shows a dialog instead of selecting. That dialog's visibility
 * is kept in ListagemClienteViewModelAndroid, so the dialog is shown again after recreation. Other
 * taps go to the base class, ItemSelecionado opens the client details, and adding a client opens
 * either ClienteActivity or the older editor, depending on a beta feature flag.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using App.Droid.Extensions;
using App.Droid.Utils;
using Core.Administrativo.RecursosBeta;
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using static App.Droid.Utils.Componentes.MessageDialog;
using Core;
using Object = Java.Lang.Object;

namespace App.Droid.Clientes
{
    [SuppressMessage("ReSharper", "RedundantBaseQualifier")]
    [Activity(Label = "Clientes", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class ListagemClientes : ListagemActivity<Cliente>, IScrollInfinito
    {
        /// <summary>
        /// The beta feature check runs once, when the activity object is created.
        /// </summary>
        private readonly bool _utilizarNovaEdicaoCliente = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidEdicaoCliente();
        public const string ChaveIntentSelecionandoClienteParaPedido = "SelecionandoClienteParaPedido";
        private bool _impedirSelecaoClienteBloqueado;
        private ListagemClienteViewModelAndroid _viewModelAndroid;

        /// <summary>
        /// Opens the listing in selection mode and returns the result to the given fragment under
        /// requestCode.
        /// </summary>
        public static void ApresentarSelecaoClienteParaAgenda(AndroidX.Fragment.App.Fragment fragment, int requestCode) {
            var intent = new Intent(fragment.RequireContext(), typeof(ListagemClientes));
            intent.PutExtra("SelecionarRegistro", true);
            intent.PutExtra("SelecionarRegistroFiltroAtividades", true);
            fragment.StartActivityForResult(intent, requestCode);
        }

        public static void Apresentar(Context context) {
            // Does nothing when the caller already is this activity, so no duplicate listing is
            // stacked on top.
            if (typeof(ListagemClientes).IsEquivalentTo(context.GetType())) {
                return;
            }
            var intent = new Intent(context, typeof(ListagemClientes));
            intent.AddFlags(ActivityFlags.NoAnimation);
            context.StartActivity(intent);
        }

        public static void ApresentarComFluxoDeNavegacao(Context context) {

            if (typeof(ListagemClientes).IsEquivalentTo(context.GetType())) {
                return;
            }

            Intent intent = new Intent(context, typeof(ListagemClientes));
            intent.PutExtra("FluxoDeNavegacao", true);
            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            bool selecionandoClienteParaPedido = Intent.GetBooleanExtra(ChaveIntentSelecionandoClienteParaPedido, false);
            // Blocked clients are restricted only when selecting a client for an order while in
            // record-selection mode.
            _impedirSelecaoClienteBloqueado = selecionandoClienteParaPedido && _selecionarRegistro;
            // Obtained through a ViewModel provider so the same instance, and its dialog flag, is
            // returned after a configuration change.
            _viewModelAndroid = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, () => new ListagemClienteViewModelAndroid());

            ConfigurarObservers();
        }

        private void ConfigurarObservers()
        {
            // Shows the dialog whenever the stored value is true, including when the observer
            // reattaches after recreation; false does nothing here.
            _viewModelAndroid.DialogEstaVisivel.Observe(this, LiveDataObserverFactory.CreateBooleanObserver(visivel => {
                if (visivel) {
                    ExibirDialogClienteBloqueado();
                }
            }));
        }

        protected override ListagemController<Cliente> CriarController()
        {
            return new ListagemClientesController(new AndroidDeviceContext(this));
        }
        
        protected override int BuscarLayout()
        {
            return Resource.Layout.listagem_clientes;
        }

        protected override void AdicionarLayoutDinamicamente(View v)
        {
        }

        protected override BaseAdapter GerarAdapter(List<Cliente> items)
        {
            return new AdapterClientes(this, _impedirSelecaoClienteBloqueado, items);
        }

        protected override void ListViewItemClick(AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes the controller's current records, so the list shown must match
            // RegistrosAtuais in order.
            var clienteBloqueado = _listagemController.RegistrosAtuais[e.Position].Bloqueado;
            if (_impedirSelecaoClienteBloqueado && clienteBloqueado)
            {
                // Requests the dialog through the view model instead of showing it directly, and
                // the observer then shows it.
                _viewModelAndroid.ExibirDialog(true);
            }
            else
            {
                base.ListViewItemClick(e);
            }
        }

        private void ExibirDialogClienteBloqueado()
        {
            ButtonConfig buttonConfig = new ButtonConfig(
                Resource.Id.button_ok,
                GetString(Resource.String.entendi),
                dialog => {
                    dialog.Dismiss();
                },
                ButtonConfig.ButtonType.Positivo
            );

            NotificationConfigBody dialogConfig =
                new NotificationConfigBody("Cliente bloqueado",
                    "Não será possível criar orçamentos para este cliente enquanto ele estiver bloqueado.",
                    new List<ButtonConfig> { buttonConfig }, TipoDeDialog.Botao);

            ExibirNotificacao(this, dialogConfig);

            // Resetting the flag on dismissal keeps the dialog from reopening the next time the
            // LiveData is observed.
            DialogDeMensagem.DismissEvent += (sender, args) => {
                _viewModelAndroid.ExibirDialog(false);
            };
        }

        protected override void ItemSelecionado(Cliente item)
        {
            Intent intent = new Intent(this, typeof(DetalheCliente));
            intent.PutExtra("ClienteID", item.ID);
            StartActivity(intent);
        }

        protected override void AdicionarRegistro()
        {
            // The beta flag picks the editor; RegistroID 0 is sent either way, and only
            // ClienteActivity also needs the start destination.
            var intent = _utilizarNovaEdicaoCliente
                ? new Intent(this, typeof(ClienteActivity))
                : new Intent(this, typeof(EdicaoCliente));
            intent.PutExtra("RegistroID", 0);
            if (_utilizarNovaEdicaoCliente) {
                intent.PutExtra(ClienteActivity.StartViewId, Resource.Id.nova_edicao_cliente_graph);
            }
            StartActivityForResult(intent, 1);
        }

        protected override void EditarRegistro()
        {
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home acts as back only when the side menu is not shown; the item is still passed on
            // to the base handler.
            if (item.ItemId == Android.Resource.Id.Home && !ExibirMenuLateral) {
                OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
