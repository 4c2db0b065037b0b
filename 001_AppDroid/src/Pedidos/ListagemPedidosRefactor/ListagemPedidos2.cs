using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using Core.Clientes;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.ListagemPedidos;
using Core.Pedidos.UI;
using App.Droid.AvaliacoesDoApp;
using App.Droid.Clientes;
using App.Droid.Extensions;
using App.Droid.Indicadores;
using App.Droid.Menu;
using App.Droid.Navegacao;
using App.Droid.Pedidos.Presenter;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using AlertViewFactory = Core.Infraestrutura.UI.AlertViewFactory;
using Sessao = Core.Infraestrutura.Utils.Sessao;


namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    /// <summary>
    /// Because these configuration changes are declared, rotation, screen size and keyboard changes
    /// do not recreate the activity, so OnCreate does not run again for them.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, Label = "Pedidos")]
    public class ListagemPedidos2 : DrawerActivity
    {
        /// <summary>
        /// Id of the Indicadores menu item that is added in code; OnOptionsItemSelected matches
        /// clicks on it.
        /// </summary>
        private const int IndicadoresIconItemId = 1192;
        public ListagemDePedidoAndroidViewModel2 ViewModel { get; set; }

        /// <summary>
        /// Request codes passed when the order screens are opened for a result.
        /// </summary>
        protected const int AdicionarRegistro = 1;
        protected const int EditarRegistro = 2;
        protected const int VisualizarRegistro = 3;

        #region Variáveis
        /// <summary>
        /// Only moves forward: OnResume raises it to the company's last sync date when that date is
        /// later.
        /// </summary>
        private DateTime _ultimaAtualizacao;
        private readonly MecanismoDeFallback _mecanismoDeFallback = new();
        /// <summary>
        /// Null until the first search text change, which TextoPesquisaAlterado handles differently
        /// from later ones.
        /// </summary>
        private string textoPesquisa;
        /// <summary>
        /// Kept so the count of unsent orders can be shown as a badge on this button.
        /// </summary>
        private CustomToggleButtonsArea.CustomToggleButton _botaoNaoEnviados;
        #endregion

        #region Controles de UI
        private RecyclerView _recyclerView;
        private PedidosAdapter _adapter;
        private InfoMessageCard _enviarTodosLayout;
        /// <summary>
        /// Written by OnActivityResult and consumed by OnResume, which sets it back to 0.
        /// </summary>
        private int _pedidoEditadoId;
        #endregion

        public static void Apresentar(Activity activity)
        {
            var intent = new Intent(activity, typeof(ListagemPedidos2));
            // ClearTask together with NewTask removes the activities already in the task, so this
            // screen becomes the task's only activity.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask); ;
            activity.StartActivity(intent);
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without a valid session nothing else runs, so ViewModel and the views are left
            // unset.
            if (!this.VerificarSessao()) return;

            // Must come before AdicionarLayoutDinamicamente, which reads the selected tab from the
            // view model to pick the initially selected toggle.
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, () => new ListagemDePedidoAndroidViewModel2());
            var contentView = BuscarLayout(LayoutInflater).FindViewById<ViewGroup>(Resource.Id.layout_listagem_pedidos);
            AdicionarLayoutDinamicamente(contentView);
            FindViewById<Android.Widget.FrameLayout>(Resource.Id.content_view).AddView(contentView);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.list_view);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            _adapter = new PedidosAdapter(this);
            // Prevent keeps RecyclerView from restoring its saved layout state through this
            // adapter.
            _adapter.SetStateRestorationPolicy(RecyclerView.Adapter.StateRestorationPolicy.Prevent);
            _recyclerView.SetAdapter(_adapter);
            VerificarPermissaoParaEnviarNotificacoes();
            // Must run here, before OnStart, because AssinarEventosDaViewModel sets the visibility
            // of the card found by this call.
            InicializarCabecalhoDaListagem();
            TaskExceptions.TentarExecutar(ValidarFallbackEApresentarMensagem());
        }

        /// <summary>
        /// When a saved in-progress quote exists, asks the user whether to continue it. Descartar
        /// clears the saved items and stops; Continuar opens the order edit screen for the cached
        /// order id with request code EditarRegistro.
        /// </summary>
        private async Task ValidarFallbackEApresentarMensagem()
        {
            var empresa = Sessao.sessao.EmpresaLogada;
            if (!_mecanismoDeFallback.PossuiItensDeFallback()) return;

            var nomeClienteDoOrcamento = await ObterNomeClienteDoPedido();
            var continuarPedido = await AlertViewFactory.Make().ExibirPergunta("Orçamento em andamento",
                $"Parece que um orçamento estava sendo digitado anteriormente para o cliente {nomeClienteDoOrcamento}. " +
                "Deseja continuar este orçamento de onde parou?", "Continuar", "Descartar");

            if (!continuarPedido)
            {
                _mecanismoDeFallback.ZerarItemsFallback();
                return;
            }

            NavegarParaEdicaoPedidoPresenter.ApresentarParaObterResultado(this, EditarRegistro, empresa.CachePedidoCatalogo, true);
        }

        private async Task<string> ObterNomeClienteDoPedido()
        {
            string BuscarNomeDoClienteNoBanco()
            {
                var pedido = PedidoService.ObterPedido(Sessao.sessao.EmpresaLogada.CachePedidoCatalogo);
                if (pedido == null) return string.Empty;
                if (!string.IsNullOrEmpty(pedido.Cliente.NomeFantasia)) return pedido.Cliente.NomeFantasia;

                return pedido.Cliente.RazaoSocial;
            }

            var nomeDoClienteNoPedido = await AppTask.Run(BuscarNomeDoClienteNoBanco);
            return nomeDoClienteNoPedido;
        }

        /// <summary>
        /// Asks for notification permission first and returns. The exact alarm check runs only when
        /// notifications are already allowed, and a dialog is shown when scheduling is not allowed.
        /// </summary>
        private void VerificarPermissaoParaEnviarNotificacoes()
        {
            var permissao = PermissoesAplicativoFactory.Make(this);
            if (!permissao.PossuiPermissaoDeNotificacoes())
            {
                permissao.SolicitarPermissaoDeNotificacoes(requestCodeParaCicloDeVida: 1);
                return;
            }

            var alarmManager = (AlarmManager)GetSystemService(AlarmService);
            var possuiPermissaoParaAgendar = permissao.PossuiPermissaoParaAgendar(alarmManager);
            if (!possuiPermissaoParaAgendar)
                ExibirNotificacao();
        }

        /// <summary>
        /// The Configurar button closes the dialog and opens the system screen for allowing exact
        /// alarms; Voltar only closes it.
        /// </summary>
        private void ExibirNotificacao()
        {
            var voltarButton = new MessageDialog.ButtonConfig(Resource.Id.voltarComoBotaoPoi, GetString(Resource.String.voltar), dialog => dialog.Dismiss(), MessageDialog.ButtonConfig.ButtonType.Negativo, Resource.Color.colorPrimaryPoi);
            var configurarButton = new MessageDialog.ButtonConfig(Resource.Id.configurarComoBotaoPoi, GetString(Resource.String.configurar), dialog =>
            {
                dialog.Dismiss();
                var intent = new Intent().SetAction(Android.Provider.Settings.ActionRequestScheduleExactAlarm);
                StartActivity(intent);
            }, MessageDialog.ButtonConfig.ButtonType.Positivo);
            var notificacaoConfig = new MessageDialog.NotificationConfigBody(GetString(Resource.String.titulo_notificacao_permissao),
                GetString(Resource.String.descricao_notificacao_permissao), new List<MessageDialog.ButtonConfig> { voltarButton, configurarButton },
                tipoDeDialog: TipoDeDialog.Botao);
            MessageDialog.ExibirNotificacao(this, notificacaoConfig);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (Sessao.sessao.EmpresaLogada.DataUltimaSincronizacao > _ultimaAtualizacao)
                _ultimaAtualizacao = Sessao.sessao.EmpresaLogada.DataUltimaSincronizacao;
            // Each action runs once: the value is set back to Nenhuma after the switch, whichever
            // case ran.
            switch (NavegarParaListagemPedidos.AcaoAoAbrirATela)
            {
                case AcaoAoAbrirATela.RecarregarTudo:
                    // The placeholder is shown before the reload starts, so the old rows are not
                    // visible while it runs.
                    ZerarListagemEApresentarLoading();
                    TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecarregarTela()); break;
                case AcaoAoAbrirATela.AtualizarPedido:
                    // The id comes from OnActivityResult, which runs before OnResume; zero means no
                    // order came back, and it is reset so the same order is not reloaded on the
                    // next start.
                    if (_pedidoEditadoId != 0)
                    {
                        // Both tasks are started without being awaited here, so the quantities and
                        // the single order reload independently.
                        TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecalcularEAtualizarQuantidadesAsync());
                        TaskExceptions.TentarExecutar(RecarregarPedidoAsync(_pedidoEditadoId));
                        _pedidoEditadoId = 0;
                    }
                    break;
            }
            NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.Nenhuma;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Handlers are attached before loading so the first PedidosAtualizado event reaches
            // AoAtualizarPedidos.
            AssinarEventosDaViewModel();
            CarregarListagemQuandoAbrirATela();
        }

        private void CarregarListagemQuandoAbrirATela()
        {
            //O app tem a mania de sempre começar o fluxo de listagem pelo começo
            //No caso desse aplicativo fazer como recomendando pela documentação do Jetpack Compose não faz sentido, pois daria uma piscada na tela ao abrir o app
            // sendo que é algo desnecssário (muitas das vezes a lista de pedidos seria carregada como vazia e depois seria atualizada com os pedidos reais o que não faz sentido)
            //Todo o fluxo de renderização de tela parte das recomendações do google
            if (ViewModel.ViewModelCore.Pedidos.Any()) return;
            // With no orders yet, the empty list is drawn at once: a no-records row if paging has
            // already ended, otherwise only the loading placeholder. The full reload starts after
            // that.
            AoAtualizarPedidos(ViewModel.ViewModelCore.Pedidos);
            TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecarregarTela());
        }

        private async Task RecarregarPedidoAsync(int pedidoId)
        {
            await ViewModel.ViewModelCore.RecarregarPedidoAsync(pedidoId);
        }

        protected override void OnStop()
        {
            base.OnStop();
            DesassinarEventosDaViewModel();
        }

        /// <summary>
        /// Any result that carries data overwrites _pedidoEditadoId, with 0 when it has no
        /// RegistroID. When ChaveNovaRota is present that route is opened, falling back to
        /// item_suporte_menu.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (data != null)
            {
                _pedidoEditadoId = data.GetIntExtra("RegistroID", 0);
                if (data.Extras.ContainsKey(ChaveNovaRota))
                {
                    var action = data.GetIntExtra(ChaveNovaRota, Resource.Id.item_suporte_menu);
                    AbrirNovaRota(action);
                }
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The icon is tinted with the primary colour before it is attached to the added item.
            var indicadoresIcon = AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(this.Resources, Resource.Drawable.ic_estatistica, null);
            indicadoresIcon.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.colorPrimaryPoi), PorterDuff.Mode.SrcIn));

            // The Indicadores item is added before the XML menu is inflated and is always shown in
            // the action bar.
            menu?.Add(0, IndicadoresIconItemId, 0, "Indicadores")?
                .SetIcon(indicadoresIcon)?
                .SetShowAsAction(Android.Views.ShowAsAction.Always);

            MenuInflater.Inflate(Resource.Menu.menu_listagem_pedidos, menu);

            var itemPesquisa = menu.FindItem(Resource.Id.pesquisa_pedido);

            if (itemPesquisa != null)
            {
                var searchView = AndroidX.Core.View.MenuItemCompat.GetActionView(itemPesquisa).JavaCast<SearchView>();
                searchView.QueryHint = "Pesquisar";
                // The handler's return value marks the text change as handled.
                searchView.QueryTextChange += (sender, e) => { e.Handled = TextoPesquisaAlterado(e.NewText); };
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The click still goes on to the base implementation after the indicators screen is
            // opened.
            if (item.ItemId == IndicadoresIconItemId)
                AbrirActivityDosIndicadores();

            return base.OnOptionsItemSelected(item);
        }

        public override void AcaoFloatActionButton()
        {
            AdicionarNovoRegistro();
        }

        private View BuscarLayout(LayoutInflater layoutInflater)
        {
            var viewGroup = (ViewGroup)layoutInflater.Inflate(Resource.Layout.activity_listagem_de_pedidos_refactor, null, attachToRoot: false);
            return viewGroup;
        }

        private void AbrirActivityDosIndicadores()
        {
            StartActivity(new Intent(this, typeof(IndicadoresOnlineActivity)));
        }

        private void RecarregarListagem()
        {
            // The current search text is copied into the core before each reload, so switching
            // filters keeps the search.
            ViewModel.ViewModelCore.Pesquisa = textoPesquisa;
            TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RecarregarListagemAsync());
        }

        private void AdicionarLayoutDinamicamente(View view)
        {
            var solicitarRecarregamento = true;
            if (ViewModel != null)
                solicitarRecarregamento = ViewModel.ViewModelCore.AbaSelecionada == ListagemPedidosViewModel.AbaSelecionadaEnum.TodosOsPedidos;

            var customToggleButtonsArea = (CustomToggleButtonsArea)view.FindViewById(Resource.Id.customToggleButtonsArea);
            customToggleButtonsArea.AdicionarBotao("Todos", TodosPedidosClicado, solicitarRecarregamento);
            _botaoNaoEnviados = customToggleButtonsArea.AdicionarBotao("Não enviados", NaoEnviadosClicado, !solicitarRecarregamento);
        }

        /// <summary>
        /// Sets the filter and notifies the core before clearing the list and reloading;
        /// NaoEnviadosClicado follows the same order with the Offline filter.
        /// </summary>
        private void TodosPedidosClicado(object sender, EventArgs e)
        {
            ViewModel.ViewModelCore.Filtro = FiltroPedidos.Todos;
            ViewModel.ViewModelCore.NotificarTodosOsPedidosClicado();
            ZerarListagemEApresentarLoading();
            RecarregarListagem();
        }

        private void NaoEnviadosClicado(object sender, EventArgs e)
        {
            ViewModel.ViewModelCore.Filtro = FiltroPedidos.Offline;
            ViewModel.ViewModelCore.NotificarNaoEnviadosClicado();
            ZerarListagemEApresentarLoading();
            RecarregarListagem();
        }

        /// <summary>
        /// Replaces the whole list with a single loading placeholder row.
        /// </summary>
        private void ZerarListagemEApresentarLoading()
        {
            var pedidoUis = new List<PedidoUi>();
            pedidoUis.Add(PedidoUi.CriarPlaceholderDeLoading());
            _adapter.SubmitList(pedidoUis);
        }

        private void AoAtualizarPedidos(List<PedidoUi> pedidos)
        {
            if (ViewModel.ViewModelCore.ChegouNoFimDaPagina)
            {
                if (pedidos.None())
                {
                    var pedidosTela = new List<PedidoUi>() { PedidoUi.CriarTelaSemRegistros() };
                    _adapter.SubmitList(pedidosTela);
                }
                else if (ViewModel.ViewModelCore.Filtro != FiltroPedidos.Offline)
                {
                    var pedidosComTextoInformativo = new List<PedidoUi>(pedidos) { PedidoUi.CriarTextoInformativo() };
                    _adapter.SubmitList(pedidosComTextoInformativo);
                }
                else
                {
                    _adapter.SubmitList(pedidos);
                }
            }
            else
            {
                var pedidosComLoading = new List<PedidoUi>(pedidos) { PedidoUi.CriarPlaceholderDeLoading() };
                _adapter.SubmitList(pedidosComLoading);
            }
        }

        private void AdicionarNovoRegistro()
        {
            ViewModel.ViewModelCore.NotificarQueUsuarioQuerIniciarUmPedido();
        }

        private void AssinarEventosDaViewModel()
        {
            _adapter.PedidoClicado += PedidoSelecionado;
            _adapter.PedidoExibidoNaPosicao += PedidoExibido;
            var viewModelCore = ViewModel.ViewModelCore;
            viewModelCore.PedidosAtualizado += AoAtualizarPedidos;
            // Applies the current visibility before subscribing, so the card is correct without
            // waiting for a change event.
            AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado(viewModelCore.VisibilidadeDoBotaoDeEnviarTodosOsPedidos);
            viewModelCore.VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado += AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;
            viewModelCore.QuantidadeDePedidosNaoEnviadosAtualizada += ConfigurarBadgeDoAlertaDePedidosNaoEnviados;
            // A navigation requested while no handler was attached is kept as a flag and replayed
            // here. Each navigation method clears its own flag, so it runs only once.
            if (ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgumento)
                NavegarParaEdicaoPedido();
            ViewModel.ViewModelCore.NavegarParaEdicaoPedido += NavegarParaEdicaoPedido;
            if (ViewModel.ViewModelCore.NavegarParaListagemDeClientesArgumento)
                NavegarParaListagemDeClientes();
            ViewModel.ViewModelCore.NavegarParaListagemDeClientes += NavegarParaListagemDeClientes;
        }

        /// <summary>
        /// Removes exactly the handlers added in AssinarEventosDaViewModel, so events raised while
        /// the activity is stopped do not reach these handlers.
        /// </summary>
        private void DesassinarEventosDaViewModel()
        {
            _adapter.PedidoClicado -= PedidoSelecionado;
            _adapter.PedidoExibidoNaPosicao -= PedidoExibido;
            var viewModelCore = ViewModel.ViewModelCore;
            viewModelCore.PedidosAtualizado -= AoAtualizarPedidos;
            viewModelCore.QuantidadeDePedidosNaoEnviadosAtualizada -= ConfigurarBadgeDoAlertaDePedidosNaoEnviados;
            viewModelCore.VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado -= AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;
            ViewModel.ViewModelCore.NavegarParaEdicaoPedido -= NavegarParaEdicaoPedido;
            ViewModel.ViewModelCore.NavegarParaListagemDeClientes -= NavegarParaListagemDeClientes;
        }

        private void AoAtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado(bool visibilidade)
        {
            var state = visibilidade ? ViewStates.Visible : ViewStates.Gone;
            _enviarTodosLayout.Visibility = state;
        }

        private void InicializarCabecalhoDaListagem()
        {
            var cabecalho = FindViewById(Resource.Id.botaoEnviarTodosOsPedidos);
            _enviarTodosLayout = cabecalho.FindViewById<InfoMessageCard>(Resource.Id.botaoEnviarTodosOsPedidosPO);
            // Removing the handler before adding it keeps a single handler even if this runs more
            // than once.
            _enviarTodosLayout.AcaoBotao -= AoClicarEmEnviarTodos;
            _enviarTodosLayout.AcaoBotao += AoClicarEmEnviarTodos;
        }

        private void AoClicarEmEnviarTodos()
        {
            TaskExceptions.TentarExecutar(AoClicarEmEnviarTodosAsync());
        }

        private async Task AoClicarEmEnviarTodosAsync()
        {
            // A true result from the OS version check stops the send before anything is built.
            var validaveEnviarPedidos = ValidarVersaoDoSistemaOperarcionalNaoEhCompativel();
            if (validaveEnviarPedidos) return;

            // The presenter and the login navigation handler are passed to the core, which carries
            // out the sending.
            var presenter = new EnviarTodosPedidosOfflinePresenter(new AndroidDeviceContext(this), AlertViewFactory.Make(), AvaliadorNativoServiceFactory.Make(this));
            var tratadorDeNavegacaoDeErro = new NavegarParaTelaDeLoginPresenter(this);
            await ViewModel.ViewModelCore.EnviarTodosPedidosOfflineAsync(presenter, tratadorDeNavegacaoDeErro);
        }

        private bool ValidarVersaoDoSistemaOperarcionalNaoEhCompativel()
        {
            var servicoVerificacaoVersao = new ServicoVerificacaoVersaoSOAndroid(this);
            return servicoVerificacaoVersao.VerificaSeExtrapolouDataDeCorteDaVersaoEExibeAlerta();
        }

        private void ConfigurarBadgeDoAlertaDePedidosNaoEnviados(object sender, EventArgs e)
        {
            // The null check covers calls that arrive before OnCreate has added the button.
            _botaoNaoEnviados?.AtualizarBadge(ViewModel.ViewModelCore.QuantidadeDePedidosNaoEnviados);
        }

        /// <summary>
        /// Public reload that shows the loading placeholder first and then waits for the core to
        /// reload.
        /// </summary>
        public async Task RecarregarTela()
        {
            ZerarListagemEApresentarLoading();
            await ViewModel.ViewModelCore.RecarregarTela();
        }

        private void NavegarParaEdicaoPedido()
        {
            // Cleared first so AssinarEventosDaViewModel does not replay this navigation; a new
            // order is opened with id 0 and request code AdicionarRegistro.
            ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgumento = false;
            NavegarParaEdicaoPedidoPresenter.ApresentarParaObterResultado(this, AdicionarRegistro, 0);
        }

        private void NavegarParaListagemDeClientes()
        {
            // Cleared so this navigation is not replayed on the next OnStart.
            ViewModel.ViewModelCore.NavegarParaListagemDeClientesArgumento = false;
            ListagemClientes.ApresentarComFluxoDeNavegacao(this);
        }

        /// <summary>
        /// Online orders open ModoVisualizacaoPedido with the id under RegistroID; other orders
        /// open the edit screen. Both come back through OnActivityResult with their own request
        /// codes.
        /// </summary>
        private void PedidoSelecionado(PedidoUi pedido)
        {
            if (pedido.IsOnline)
            {
                var intent = new Intent(this, typeof(ModoVisualizacaoPedido));
                intent.PutExtra("RegistroID", pedido.ID);
                StartActivityForResult(intent, VisualizarRegistro);
            }
            else
            {
                NavegarParaEdicaoPedidoPresenter.ApresentarParaObterResultado(this, EditarRegistro, pedido.ID);
            }
        }

        private void PedidoExibido(int posicao)
        {
            // Passes the adapter position of each shown row on to the core.
            ViewModel.ViewModelCore.NotificarItemDaAbaTodosReciclado(posicao);
        }

        /// <summary>
        /// The first call only stores the trimmed text, without reloading; later calls store it,
        /// show the placeholder and reload with it. Example: a first " " stores an empty string,
        /// and a following "ab " stores "ab" and reloads. Always returns true.
        /// </summary>
        private bool TextoPesquisaAlterado(string query)
        {
            if (textoPesquisa == null)
            {
                textoPesquisa = query.Trim();
                return true;
            }

            textoPesquisa = query.Trim();
            ZerarListagemEApresentarLoading();
            RecarregarListagem();
            return true;
        }
    }
}
