/*
 * Hosts the order list screen inside the drawer activity. It inflates the list layout into the
 * drawer's frame container and hands the root view to a view model obtained from a factory.
 * Navigation and new-order requests go through that view model: a nonzero route emitted by
 * NovaRota opens that route, and the floating button asks the view model core to start an order.
 * RecarregarTela shows the loading state before awaiting the core's reload.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using App.Droid.Pedidos.ListagemPedidosRefactor;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using App.Droid.Utils.Componentes;
using System;
using System.Threading.Tasks;
using ActivityCompat = AndroidX.Core.App.ActivityCompat;
using ContextCompat = AndroidX.Core.Content.ContextCompat;

namespace App.Droid.Pedidos.ListagemPedidos
{
    using static Utils.Componentes.CustomToggleButtonsArea;
    using ListagemPedidosRefactor;

    /// <summary>
    /// The activity handles these configuration changes itself instead of being recreated, so
    /// rotating or toggling the keyboard does not run OnCreate again.
    /// </summary>
    [Android.App.ActivityAttribute(
        Label = "Pedidos",
        ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)
    ]
    public class ListagemPedidosActivity : Menu.DrawerActivity
    {
        public ListagemDePedidoAndroidViewModel2 ViewModel { get; set; }

        private DateTime _ultimaAtualizacao;
        private string textoPesquisa;
        private CustomToggleButton _botaoNaoEnviados;
        private RecyclerView _recyclerView;
        private PedidosAdapter _adapter;
        private View _enviarTodosLayout;
        private BotaoPeltaro _enviarTodosBotao;

        public const string RegistroID = "RegistroID";
        public const string AbrirCatalogo = "AbrirCatalogo";

        public static void Apresentar(Android.App.Activity activity)
        {
            Intent intent = new Intent(activity, typeof(ListagemPedidosActivity));
            // ClearTop brings an existing instance to the front and closes the activities above
            // it; NoAnimation skips the transition.
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.NoAnimation);
            activity.StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            VisibilidadeFloatButton = ViewStates.Visible;
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, () => new ListagemDePedidoAndroidViewModel2());
            // Setup stops when the session check fails, and no layout or observer is attached in
            // that case.
            if (!this.VerificarSessao()) return;

            View content = BuscarLayout(LayoutInflater);
            // Only the root view group of the inflated layout is added to the frame container and
            // given to the view model.
            var viewPrincipal = content.FindViewById<ViewGroup>(Resource.Id.root);
            var frameTelaPedidosMenu = FindViewById<FrameLayout>(Resource.Id.frame_container);
            frameTelaPedidosMenu.AddView(viewPrincipal);
            ViewModel.AtribuirLinearLayoutInflater(viewPrincipal);
            
            ConfigurarObservers();
        }

        private void ConfigurarObservers()
        {
            ViewModel.NovaRota.Observe(this, LiveDataObserverFactory.CreateIntObserver(route =>
            {
                // Zero is treated as no route, so an initial or reset value does not navigate.
                if(route != 0) AbrirNovaRota(route);
            }));
        }

        public override void AcaoFloatActionButton()
        {
            AdicionarNovoRegistro();
        }

        private View BuscarLayout(LayoutInflater layoutInflater)
        {
            return layoutInflater.Inflate(Resource.Layout.tela_de_lista_de_pedidos, null, false);
        }

        private void AdicionarNovoRegistro()
        {
           ViewModel.ViewModelCore.NotificarQueUsuarioQuerIniciarUmPedido();
        }

        public async Task RecarregarTela()
        {
            // Loading is shown first so that it is visible while the reload is awaited.
            ViewModel.ExibirLoading(true);
            await ViewModel.ViewModelCore.RecarregarTela();
        }
    }
}
