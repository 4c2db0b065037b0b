/*
 * Hosts the order list screen: it places a PedidosListaFragment in its container, wires the "send
 * all" card, the search box and the indicators menu item, and reacts to results from the order
 * edit screen. The view model is obtained with the activity as owner, and its ViewModelCore holds
 * the search text, the pending navigation flags and the reload operations. OnViewCreated registers
 * the edit-result launcher before anything that uses it, OnStart subscribes to core events and
 * OnStop removes them. The static NavegarParaListagemPedidos.AcaoAoAbrirATela flag tells this
 * screen whether to reload everything or only one edited order.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes;
using App.Droid.Extensions;
using App.Droid.Menu;
using App.Droid.Navegacao;
using App.Droid.Pedidos;
using App.Droid.Pedidos.ListagemPedidos.Fragments;
using App.Droid.Pedidos.Presenter;
using App.Droid.Presenters;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.UI;
using Sentry;
using Exception = System.Exception;
using Color = Android.Graphics.Color;

namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    public class ListagemDePedidosFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Menu item id used when the indicators item is added in OnCreateOptionsMenu and again
        /// when it is matched in OnOptionsItemSelected. It must stay distinct from the ids in the
        /// inflated search menu, or selecting one of those would also open indicators.
        /// </summary>
        private const int IndicadoresIconItemId = 1192;

        /// <summary>
        /// Set in OnResume to the logged company's last sync time, but only when that time is
        /// newer, so the value only moves forward.
        /// </summary>
        private DateTime _ultimaAtualizacao;
        /// <summary>
        /// Launcher for the order edit activity. Its results come back to
        /// OnActivityResultEdicaoPedido, and the same instance is given to the list fragment and
        /// used by the catalog and edit navigations.
        /// </summary>
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEdicaoPedido;

        private InfoMessageCard _enviarTodosLayout;

        private PedidosListaFragment listaFragment;

        public ListagemDePedidoAndroidViewModel2 ViewModel { get; set; }

        /// <summary>
        /// Id of the order the edit screen returned. Zero means there is nothing to reload, and
        /// AtualizarListagem puts it back to zero after queuing a reload.
        /// </summary>
        private int _pedidoEditadoId;

        public ListagemDePedidosFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // Needed so the framework calls OnCreateOptionsMenu and OnOptionsItemSelected for this
            // fragment.
            HasOptionsMenu = true;
            return inflater.Inflate(Resource.Layout.layout_pedidos_listagem_refactor,container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The launcher must exist before ConfigurarListagem, which hands it to the list
            // fragment, and before the catalog observer can use it.
            RegistrarCallbacksActivityResultLauncher();
            // The activity is passed as the owner, and the lambda supplies a new instance when one
            // has to be created.
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(RequireActivity(),
                () => new ListagemDePedidoAndroidViewModel2());

            ConfigurarListagem();
            VerificarPermissaoParaEnviarNotificacoes();
            // The card is found here, before OnStart, because AssinarEventosDaViewModel sets its
            // visibility straight away.
            InicializarCabecalhoDaListagem(view);
            ConfigurarObservers();
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherEdicaoPedido =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoPedido);
        }

        private void OnActivityResultEdicaoPedido(Intent intent, Result result)
        {
            // A result with no data is ignored, so neither the list nor the route changes.
            if (intent == null) return;
            // A missing id reads as 0, which AtualizarListagem treats as nothing to reload. For
            // example, RegistroID 57 with the flag set to AtualizarPedido recalculates the
            // quantities and reloads order 57.
            _pedidoEditadoId = intent.GetIntExtra("RegistroID", 0);
            AtualizarListagem();

            // Only a result that carries the new-route key changes navigation. The CatalogoItem
            // default applies only when the key exists but holds no int.
            if (intent.Extras == null ||
                !intent.Extras.ContainsKey(DrawerActivity.ChaveNovaRota))
                return;

            var novaRota = intent.GetIntExtra(DrawerActivity.ChaveNovaRota, Resource.Id.CatalogoItem);
            ViewModel.AtribuirNovaRota(novaRota);
        }

        private void ConfigurarObservers()
        {
            // When the view model asks for the catalog with true, this launches the edit screen
            // for the company's cached catalog order with AbrirCatalogo set; false does nothing.
            // The result comes back through the same launcher.
            ViewModel.AbrirCatalogoAposAbrirPedido.Observe(ViewLifecycleOwner,
                LiveDataObserverFactory.CreateBooleanObserver(abrirCatalogo =>
                {
                    if (_activityResultLauncherEdicaoPedido == null)
                        return;

                    var empresaLogada = Sessao.sessao.EmpresaLogada;

                    if (abrirCatalogo)
                    {
                        var intent = new Intent(RequireActivity(), typeof(EdicaoPedido));
                        intent.PutExtra("RegistroID", empresaLogada.CachePedidoCatalogo);
                        intent.PutExtra("AbrirCatalogo", true);
                        _activityResultLauncherEdicaoPedido.Launch(intent);
                    }
                }));
        }

        private void ConfigurarListagem()
        {
            // The list fragment is built with the edit launcher, which is why registration has to
            // happen first.
            listaFragment = PedidosListaFragment.NovaInstancia(_activityResultLauncherEdicaoPedido);

            // Replace removes any fragment already in the container, so recreating the view still
            // leaves only one list.
            RequireActivity().SupportFragmentManager
                .BeginTransaction().Replace(Resource.Id.fragmentPedidosLista, listaFragment).Commit();
        }

        private void VerificarPermissaoParaEnviarNotificacoes()
        {
            // At most one step runs. Without notification permission it requests it with request
            // code 1. With that permission but without permission to schedule alarms, it shows the
            // explanatory dialog instead.
            var permissoesApp = PermissoesAplicativoFactory.Make(Activity);
            if (!permissoesApp.PossuiPermissaoDeNotificacoes())
            {
                permissoesApp.SolicitarPermissaoDeNotificacoes(requestCodeParaCicloDeVida: 1);
            }
            else if (!permissoesApp.PossuiPermissaoParaAgendar((AlarmManager) Activity.GetSystemService("alarm")))
            {
                ExibirNotificacao();
            }
        }

        private void InicializarCabecalhoDaListagem(View view)
        {
            var mensagemCardsView = view.FindViewById(Resource.Id.layout_mensagens_cards);
            _enviarTodosLayout = mensagemCardsView.FindViewById<InfoMessageCard>(Resource.Id.enviarTodosLayout);

            // Removing the handler before adding it keeps a single subscription if the same card
            // instance is wired again.
            _enviarTodosLayout.AcaoBotao -= AoClicarEmEnviarTodos;
            _enviarTodosLayout.AcaoBotao += AoClicarEmEnviarTodos;
        }


        private void AoClicarEmEnviarTodos()
        {
            // The click event returns void, so the async send is started and handed to
            // TaskExceptions.TentarExecutar instead of being awaited.
            TaskExceptions.TentarExecutar(AoClicarEmEnviarTodosAsync());
        }

        private async Task AoClicarEmEnviarTodosAsync()
        {
            // When the OS version check returns true, the send stops here, before any presenter is
            // created.
            if (ValidarVersaoDoSistemaOperarcionalNaoEhCompativel())
                return;

            // The presenters are built on each click with the current activity and passed to the
            // core's EnviarTodosPedidosOfflineAsync.
            var enviarTodosPedidosOfflinePresenter = new EnviarTodosPedidosOfflinePresenter(
                new AndroidDeviceContext(RequireActivity()),
                AlertViewFactory.Make(),
                global::App.Droid.AvaliacoesDoApp.AvaliadorNativoServiceFactory.Make(RequireActivity()));

            var navegarParaTelaDeLoginPresenter =
                new NavegarParaTelaDeLoginPresenter(RequireActivity());

            await ViewModel.ViewModelCore.EnviarTodosPedidosOfflineAsync(
                enviarTodosPedidosOfflinePresenter,
                navegarParaTelaDeLoginPresenter);
        }


        private void ExibirNotificacao()
        {
            // Cancel only dismisses the dialog.
            var btnCancel = new MessageDialog.ButtonConfig(Resource.Id.btn_back,
                GetString(Resource.String.cancelar),
                _ => { _.Dismiss(); },
                MessageDialog.ButtonConfig.ButtonType.Negativo,
                Resource.Color.accent);

            // Allow dismisses the dialog and opens the system settings screen for exact alarm
            // scheduling, using the standard REQUEST_SCHEDULE_EXACT_ALARM action.
            var btnSettings = new MessageDialog.ButtonConfig(
                Resource.Id.btn_settings,
                GetString(Resource.String.permitir),
                _ =>
                {
                    _.Dismiss();
                    var hashIntent = new Intent()
                        .SetAction("android.settings.REQUEST_SCHEDULE_EXACT_ALARM");
                    StartActivity(hashIntent);
                },
                MessageDialog.ButtonConfig.ButtonType.Positivo);

            var dialogConfig = new MessageDialog.NotificationConfigBody(
                GetString(Resource.String.alertas_de_pedidos),
                GetString(Resource.String.ativar_alertas_necessarios_para),
                new List<MessageDialog.ButtonConfig> {btnCancel, btnSettings},
                TipoDeDialog.Botao);

            MessageDialog.ExibirNotificacao(
                RequireActivity(),
                dialogConfig);
        }

        private bool ValidarVersaoDoSistemaOperarcionalNaoEhCompativel()
        {
            var verificaVersaoDeSO = new ServicoVerificacaoVersaoSOAndroid(RequireActivity());
            return verificaVersaoDeSO.VerificaSeExtrapolouDataDeCorteDaVersaoEExibeAlerta();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (Sessao.sessao.EmpresaLogada.DataUltimaSincronizacao > _ultimaAtualizacao)
            {
                _ultimaAtualizacao = Sessao.sessao.EmpresaLogada.DataUltimaSincronizacao;
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            // Subscriptions are made on every start and removed in OnStop, so each visible period
            // has exactly one set of handlers.
            AssinarEventosDaViewModel();

            // A full reload is requested through the static flag. It is reset to Nenhuma
            // afterwards, so a later start, such as returning from another screen, does not reload
            // again.
            if (NavegarParaListagemPedidos.AcaoAoAbrirATela == AcaoAoAbrirATela.RecarregarTudo)
            {
                ViewModel.ExibirLoading(true);
                TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecarregarTela());
                NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.Nenhuma;
            }
        }

        private void AtualizarListagem()
        {
            // This runs only when the flag asks for a single-order update and an id came back.
            // Both the recalculation and the reload are started without being awaited, so neither
            // waits for the other.
            if (NavegarParaListagemPedidos.AcaoAoAbrirATela == AcaoAoAbrirATela.AtualizarPedido &&
                _pedidoEditadoId != 0)
            {
                TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecalcularEAtualizarQuantidadesAsync());
                TaskExceptions.TentarExecutar(RecarregarPedidoAsync(_pedidoEditadoId));
                _pedidoEditadoId = 0;
            }

            // The flag is reset whether or not a reload happened, so a stale AtualizarPedido
            // cannot trigger on a later result.
            NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.Nenhuma;
        }

        private async Task RecarregarPedidoAsync(int pedidoId)
        {
            await ViewModel.ViewModelCore.RecarregarPedidoAsync(pedidoId);
        }

        private void AssinarEventosDaViewModel()
        {
            var viewModel = ViewModel.ViewModelCore;

            // The current visibility is applied first, so changes made while the fragment was
            // stopped, with no handler attached, show up before new changes are listened for.
            AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado(
                viewModel.VisibilidadeDoBotaoDeEnviarTodosOsPedidos);
            viewModel.VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado +=
                AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;
            // A navigation requested while the fragment was stopped is kept in the Argumento flags
            // and carried out here on start. The navigation methods clear the flag, so each
            // request is acted on once.
            if (ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgumento)
                NavegarParaEdicaoPedido();
            ViewModel.ViewModelCore.NavegarParaEdicaoPedido += NavegarParaEdicaoPedido;
            if (ViewModel.ViewModelCore.NavegarParaListagemDeClientesArgumento) NavegarParaListagemDeClientes();
            ViewModel.ViewModelCore.NavegarParaListagemDeClientes += NavegarParaListagemDeClientes;
        }

        private void AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado(bool visibilidade)
        {
            // Gone is used rather than Invisible, so the hidden card takes up no space.
            var visibilidadeEnum = visibilidade ? ViewStates.Visible : ViewStates.Gone;
            _enviarTodosLayout.Visibility = visibilidadeEnum;
        }

        private void NavegarParaEdicaoPedido()
        {
            ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgumento = false;
            // The edit screen is opened through the launcher so its result returns to
            // OnActivityResultEdicaoPedido.
            NavegarParaEdicaoPedidoPresenter.ApresentarParaObterResultado(RequireActivity(),
                _activityResultLauncherEdicaoPedido.Launch);
        }

        private void NavegarParaListagemDeClientes()
        {
            ViewModel.ViewModelCore.NavegarParaListagemDeClientesArgumento = false;
            ListagemClientes.ApresentarComFluxoDeNavegacao(RequireActivity());
        }

        public override void OnStop()
        {
            base.OnStop();
            // This mirrors AssinarEventosDaViewModel; without it, handlers would accumulate on the
            // core with each start and fire for a stopped fragment.
            DesassinarEventosDaViewModel();
        }

        private void DesassinarEventosDaViewModel()
        {
            ViewModel.ViewModelCore.VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado -=
                AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;
            ViewModel.ViewModelCore.NavegarParaEdicaoPedido -= NavegarParaEdicaoPedido;
            ViewModel.ViewModelCore.NavegarParaListagemDeClientes -= NavegarParaListagemDeClientes;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The chart icon is tinted with the secondary colour (SrcIn keeps the icon's shape and
            // replaces its colour) and always shown in the toolbar.
            Drawable icon = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_chart, null);
            icon.SetColorFilter(new PorterDuffColorFilter(RequireActivity().ObterCor(Resource.Color.secondary),
                PorterDuff.Mode.SrcIn));
            menu?.Add(0, IndicadoresIconItemId, 0, "Indicadores")?.SetIcon(icon)?.SetShowAsAction(ShowAsAction.Always);
            inflater.Inflate(Resource.Menu.pesquisa, menu);
            var searchItem = menu.FindItem(Resource.Id.ActionFilter);
            if (searchItem != null)
            {
                var searchView = MenuItemCompat.GetActionView(searchItem).JavaCast<AndroidX.AppCompat.Widget.SearchView>();
                searchView.QueryHint = "Pesquisar";
                // Every text change, including each keystroke and clearing the box, updates the
                // search and reloads the list. Handled takes the method's return value.
                searchView.QueryTextChange += (sender, e) =>
                {
                    e.Handled = TextoPesquisaAlterado(e.NewText);
                };
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == IndicadoresIconItemId)
                StartActivity(new Intent(RequireActivity(), typeof(Indicadores.IndicadoresOnlineActivity)));

            return base.OnOptionsItemSelected(item);
        }

        private bool TextoPesquisaAlterado(string query)
        {
            // Surrounding whitespace is removed before the query is stored, so "  acme " is
            // searched as "acme".
            ViewModel.ViewModelCore.Pesquisa = query.Trim();
            if (ViewModel.ViewModelCore.Pesquisa == null) return true;
            // The loading indicator is shown before the wrapper view model is asked to reload, and
            // this happens on every call.
            ViewModel.ExibirLoading(true);
            ViewModel.RecarregarListagem();
            return true;
        }
    }
}
