/*
 * Edits one sales order on Android: it loads the order from the local database, fills a form built
 * off-screen, and writes changes back through an order model held in a view model. Loading runs on
 * a worker task and then fills views on the UI thread, so display values are first cached in
 * fields. Child screens return through activity-result launchers whose callbacks push data into
 * view-model LiveData; observers then apply it and FinalizarOnActivityResult refreshes the screen.
 * _pedido, registro and the model are kept in step, and each user action first awaits any pending
 * freight update, then validates and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using App.Droid.Agenda;
using App.Droid.Produtos;
using App.Droid.Representadas;
using App.Droid.Showcase;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.ComponenteDeBusca;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using App.Droid.Utils.UI;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using Core.Agenda.UI;
using Core.Administrativo;
using Core.Administrativo.RecursosBeta;
using Core.CasasDecimais;
using Core.Clientes;
using Core.Clientes.Titulos;
using Core.CondicoesDePagamento;
using Core.Contatos;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Validacao.Interfaces;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Pedido;
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.Produtos;
using Core.Representadas;
using Core.Sincronizacao;
using App.Droid.Navegacao;
using App.Droid.Menu;
using App.Droid.Pedidos.Presenter;
using App.Droid.Pedidos.ListagemPedidosRefactor;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Presenters;
using App.Droid.SaldoFlex.Presenters;
using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;
using Core.SaldoFlex.UI.Usecases;
using App.Droid.Extensions;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Usecases;
using Core.SaldoFlex.UI.Presenters;
using App.Droid.Pedidos.EdicaoPedidoViews;
using Core.Colaboradores;
namespace App.Droid.Pedidos
{
    /// <summary>
    /// The ConfigChanges flags stop Android from recreating the activity on rotation, keyboard or
    /// screen-size changes; OnConfigurationChanged is called instead, and OnCreate also locks the
    /// orientation.
    /// </summary>
    [Activity (Label = "EdicaoPedido",
        ConfigurationChanges = ConfigChanges.Orientation |
                                ConfigChanges.KeyboardHidden |
                                ConfigChanges.ScreenSize)]
    public class EdicaoPedido : EdicaoActivity<Pedido>, View.IOnClickListener, IMostrarIconeTitulosPresenter, IAsyncActivity, IMudarVisibilidadeTecladoListener
    {
        /// <summary>
        /// Request code handed to the PDF generator for its permission request;
        /// OnRequestPermissionsResult ignores every other code.
        /// </summary>
        private  const int CodigoPermissoesPdf = 1;
        /// <summary>
        /// Touch listener attached to the form's ScrollView. Returning true from OnTouch consumes
        /// the event, so while _scrollViewBlocked is set during guide animations the user cannot
        /// scroll; returning false lets the ScrollView handle the touch normally.
        /// </summary>
        public class OnTouchListenerBlock : Java.Lang.Object, View.IOnTouchListener
        {
            EdicaoPedido _edicaoPedido;

            public OnTouchListenerBlock(EdicaoPedido edicaoPedido)
            {
                _edicaoPedido = edicaoPedido;
            }
            
            public bool OnTouch(View v, MotionEvent e)
            {
                return _edicaoPedido._scrollViewBlocked;
            }
        }

        /// <summary>
        /// Launchers for the child screens. All are registered in OnCreate, before the activity
        /// starts, as AndroidX requires; each callback forwards its data to the view model instead
        /// of acting on the screen directly.
        /// </summary>
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSelecionarCliente;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSelecionarRepresentada;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherAlterarItem;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEnviarEmail;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEnderecoEntrega;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherRegistrarMotivoCancelamento;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorTransportadora;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorCondicaoDePagamento;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorContato;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorTipoDePedido;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorVendedor;
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherSeletorCamposExtras;
        /// <summary>
        /// Beta flags read on the loading task by CarregarBetas. _exibirNovosSeletoresCamposExtras
        /// chooses between the new selector views for extra fields and the older custom-field
        /// views, both when building the form and when saving it.
        /// </summary>
        bool _exibirNovosSeletoresCamposExtras;
        bool _temAcessoAoRecursoDeConfiguracaoSt;
        bool _temAcessoAoBetaDeCasasDecimais;

        public const string PEDIDO_RECEM_FOI_SINCRONIZADO = "PedidoRecemFoiSincronizado";
        EdicaoPedidoController _controller;
        IDeviceContext _deviceContext;
        /// <summary>
        /// Order id taken from the intent; updated whenever the order is reloaded or replaced, and
        /// used by ObterPedidoAtual and by RecarregarObjetoPedido when _pedido is null.
        /// </summary>
        int _idPedido;
        /// <summary>
        /// Working order instance. SincronizarInstanciasDePedidoERegistro and
        /// RecarregarObjetoPedido make it and the base class's registro refer to one object, and
        /// code that writes only one of them relies on that.
        /// </summary>
        Pedido _pedido;
        EdicaoPedidoAndroidViewModel _viewModel { get; set; }
        Cliente _clientePedido;
        Representada _representadaPedido;
        CamposCustomView _camposCustomView;
        CamposCustomListaMultiplaView _camposCustomListaMultiplaView;
        FormaDePagamentoView _formaDePagamentoView;
        bool _guiaSelecionarCliente;
        bool _guiaSelecionarRepresentada;
        /// <summary>
        /// Read by OnTouchListenerBlock; set by BloquearScroll and cleared by DesbloquearScroll and
        /// MatarAnimacao.
        /// </summary>
        bool _scrollViewBlocked;
        bool _possuiAcessoAoSaldoFlex;
        ScrollView _scrollView;
        LinearLayout _botaoCliente;
        LinearLayout _botaoRepresentada;
        RelativeLayout _painelMostrarItens;
        ResumoItensPedidoFragment _resumoItensPedidoFragment;
        LinearLayout _botoesPedido;
        EditText _dataEmissao;
        EditText _informacoesAdicionais;
        TextView _textViewStatusDoPedido;
        TextView _textViewStatusFaturamento;
        SelecionadorDeItensView _selecionadorCondicaoDePagamento;
        SelecionadorDeItensView _selecionadorTransportadora;
        SelecionadorDeItensView _selecionadorContato;
        SelecionadorDeItensView _selecionadorTipoDeVenda;
        SelecionadorDeItensView _selecionadorVendedor;
        TextInputLayout _tilCondicaoDePagamentoTextoLivre;
        /// <summary>
        /// Extra-field selectors keyed by field name, filled by ConfigurarCampoExtra.
        /// OnActivityResultSeletorCamposExtras finds a view here through an option's
        /// IdentificadorDinamico, and AtualizarCamposPedido enables or disables every entry.
        /// </summary>
        private Dictionary<string, SelecionadorDeItensView> CamposExtrasView = new Dictionary<string, SelecionadorDeItensView>();
        TextView _tvUltimaCondicaoPagamento;
        Button _botaoProdutos;
        Button _botaoEnviarOnline;
        Button _botaoGerarPedido;
        Button _botaoEnviarEmail;
        AppCompatImageView _ivIconeTitulo;
        ShowcaseView _showcaseView;
        Animator _currentAnimation;
        CampoSelecionarVendedorDisponivelView _campoSelecionarVendedor;
        /// <summary>
        /// Product id to stock quantity for items refused by the stock check when sending; the
        /// items summary shows the quantity under each blocked product. Replaced by the send result
        /// or the e-mail result, and cleared before each online send.
        /// </summary>
        Dictionary<int, float> _produtosBloqueadosPorFaltaDeEstoque;
        CoordinatorLayout _coordinatorBottomSheet;
        TextView _textViewEnderecoEntrega;
        EditText _editTextValorFrete;
        EnderecoDeEntregaStruct _enderecoDeEntrega;
        AtualizarPoliticasDeDescontoDoPedido _atualizarPoliticasDeDescontoDoPedidoUsecase;
        DescontosView _descontosView;
        TecladoPresenter _tecladoService;
        PedidoPresenter _pedidoPresenter;
        FragmentDispatcher _fragmentDispatcher;
        Core.Pedidos.Modelo.UseCases.IIniciarModeloPedidoUseCase _iniciarModeloPedidoUseCase;
        Core.SaldoFlex.Usecases.PossuiAcessoAoSaldoFlexUseCase _possuiAcessoAoSaldoFlexUseCase;
        /// <summary>
        /// Completes when the latest freight edit has reached the model; AguardarTarefaDoThrottle
        /// awaits it so actions do not save before that. Each new edit cancels the previous source
        /// and creates a new one.
        /// </summary>
        TaskCompletionSource<Object> _tcsThrottle;

        /// <summary>
        /// Token source passed by reference to Throttle for freight edits, so Throttle can replace
        /// it on each call.
        /// </summary>
        private CancellationTokenSource _ctsCampos = new CancellationTokenSource();

        View rootView;
        TecladoOnPreDrawListener _keyboardListener;
        /// <summary>
        /// Values computed on the loading task by CarregarDados and its helpers, then copied into
        /// the views by ExibirDados on the UI thread.
        /// </summary>
        string _textoDataEmissao = null;
        bool _deveMostrarBotaoRepresentada = false;
        string _textoEnderecoEntrega = null;
        string _textoValorFrete = null;
        string _textoInformacoesAdicionais = null;
        string _textoNomeCliente = null;
        Color _corNomeCliente;
        string _textoRazaoSocial = null;
        Color _corRazaoSocial;
        bool _deveMostrarRazaoSocial = false;
        bool _deveMostrarIconeTituloAberto = false;
        bool _deveMostrarIconeTituloVencido = false;
        bool _deveAtualizarRepresentadaPedido = false;
        /// <summary>
        /// Set when CarregarDados sends an already-sent order to the read-only screen and finishes;
        /// the UI-thread part of ConfigurarCamposECarregarDados then returns before touching any
        /// view.
        /// </summary>
        bool _navegouParaModoVisualizacaoPedido = false;

        IAlertView _alertView;
        PdfDoPedido _pdfDoPedido;
        bool _exibirContatoSelecionado;
        IMenu _menu;
        /// <summary>
        /// True once the first load has filled the views; before that OnCreateOptionsMenu only
        /// keeps the menu, and the load calls CreateOptionsMenu itself.
        /// </summary>
        bool _telaFoiCarregada;
        /// <summary>
        /// Set after returning from the catalog or item editor, so a later load does not reopen the
        /// catalog requested by the AbrirCatalogo intent extra.
        /// </summary>
        bool _catalogoJaAbertoAPartirDoFallback;
        /// <summary>
        /// Form layout inflated once by the FindViewById override and attached with SetContentView
        /// at the end of a load or of a result handler.
        /// </summary>
        View _layoutDaTela;
        /// <summary>
        /// Marks a "show items" tap made while the keyboard was open; MudouVisibilidade expands the
        /// summary once the keyboard has closed.
        /// </summary>
        bool _exibirResumoClicado = false;

        /// <summary>
        /// Launchers are registered before base.OnCreate, so they exist before the activity reaches
        /// the started state. The view model comes from a ViewModelProvider-based factory, so it
        /// outlives configuration changes and the lambda only runs when none exists yet. The
        /// fragment dispatcher follows the activity lifecycle and is removed again in OnDestroy.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            RegistrarCallbacksActivityResultLauncher();
            base.OnCreate(bundle);

            _viewModel = Utils.Lifecycle.ViewModelProviderFactoryGetViewModel.ObterViewModel<EdicaoPedidoAndroidViewModel>(this, () =>
            {
                return new EdicaoPedidoAndroidViewModel();
            });
            InicializarViewsDasViewModels();
            RequestedOrientation = ScreenOrientation.Locked;
            _deviceContext = new AndroidDeviceContext(this);
            _fragmentDispatcher = new FragmentDispatcher(this, SupportFragmentManager, Resource.Id.frameLayoutStackFragmentApp);
            Lifecycle.AddObserver(_fragmentDispatcher);
        }

        /// <summary>
        /// View-model and keyboard events are subscribed here and removed in OnStop with the same
        /// named handlers, so each subscription has one matching removal and events reach the
        /// screen only while it is visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            AssinarEventosDoTeclado();
            _viewModel.ViewModelCore.CheckInCheckOutViewModel.NavegarParaConfiguracoesDeGps += AoNavegarParaConfiguracoesDeGps;
            _viewModel.ViewModelCore.CheckInCheckOutViewModel.NavegarParaConfiguracoesDePermissaoAoLocal += AoNavegarParaConfiguracoesDePermissaoAoLocal;
            _viewModel.ViewModelCore.NavegarParaEdicaoPedido += AoNavegarParaEdicaoPedido;
            _viewModel.ViewModelCore.DuplicarPedidoViewModel.MensagemDaConclusaoDaDuplicacao += AoExibirMensagemDeConclusaoDaDuplicacao;
        }

        protected override void OnStop()
        {
            base.OnStop();
            DesassinarEventosDoTeclado();
            _viewModel.ViewModelCore.CheckInCheckOutViewModel.NavegarParaConfiguracoesDeGps -= AoNavegarParaConfiguracoesDeGps;
            _viewModel.ViewModelCore.CheckInCheckOutViewModel.NavegarParaConfiguracoesDePermissaoAoLocal -= AoNavegarParaConfiguracoesDePermissaoAoLocal;
            _viewModel.ViewModelCore.NavegarParaEdicaoPedido -= AoNavegarParaEdicaoPedido;
            _viewModel.ViewModelCore.DuplicarPedidoViewModel.MensagemDaConclusaoDaDuplicacao -= AoExibirMensagemDeConclusaoDaDuplicacao;
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherSelecionarCliente = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSelecionarCliente);
            _activityResultLauncherSelecionarRepresentada = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSelecionarRepresentada);
            _activityResultLauncherAlterarItem = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultAlterarItem);
            _activityResultLauncherEnviarEmail = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultEnviarEmail);
            _activityResultLauncherEnderecoEntrega = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultEnderecoEntrega);
            _activityResultLauncherRegistrarMotivoCancelamento = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultRegistrarMotivoCancelamento);
            _activityResultLauncherSeletorTransportadora = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorTransportadora);
            _activityResultLauncherSeletorCondicaoDePagamento = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorCondicaoDePagamento);
            _activityResultLauncherSeletorContato = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorContato);
            _activityResultLauncherSeletorTipoDePedido = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorTipoDePedido);
            _activityResultLauncherSeletorVendedor = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorVendedor);
            _activityResultLauncherSeletorCamposExtras = this.RegistrarCallbackActivityResultLauncher(CallbackOnActivityResultSeletorCamposExtras);
        }

        /// <summary>
        /// Creates the loading dialog bound to the view model's loading state; the instance itself
        /// is not kept.
        /// </summary>
        private void InicializarViewsDasViewModels()
        {
            new CarregandoDialogView(this, _viewModel.CarregandoDialogViewModel);
        }
		
		/// <summary>
		/// Layout id used by the base class and by each result handler, which shows it while work
		/// runs until FinalizarOnActivityResult attaches _layoutDaTela again.
		/// </summary>
		protected override int BuscarLayout()
        {
            return Resource.Layout.edicao_pedido;
        }

        /// <summary>
        /// Runs on the loading task before CarregarDados. It reads the order id, loads the order
        /// when the base class has none yet, looks up views through the FindViewById override,
        /// wires buttons and selectors and sets validation rules. All these views belong to the
        /// detached layout, which is attached only at the end of loading.
        /// </summary>
        protected override void ConfigurarCampos()
        {
            // The intent extra gives the order id, or 0 when it is absent.
            _idPedido = Intent.GetIntExtra(ChaveParametroRegistroId, 0);
            if (registro == null) 
                registro = ObterPedidoAtual();

            _atualizarPoliticasDeDescontoDoPedidoUsecase = AtualizarPoliticasDeDescontoDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID);

            _botaoProdutos = FindViewById<Button>(Resource.Id.botaoProdutos);
            _botaoProdutos.Click += BotaoProdutosClicado;

            // DescontosView receives lambdas rather than values, so it reads the current registro
            // and represented company even after the order has been reloaded or replaced.
            _descontosView = DescontosView.MakeFromEdicaoPedido(this, _activityResultLauncherAlterarItem.Launch, () => registro, () => _representadaPedido);
            _descontosView.BotaoDescontosEAcrescimos.Click += BotaoDescontosEAcrescimosClicado;

            _botaoEnviarOnline = FindViewById<Button>(Resource.Id.botaoEnviarOnline);
            _botaoEnviarOnline.Click += BotaoEnviarOnlineClicado;

            _botaoGerarPedido = FindViewById<Button>(Resource.Id.botaoGerarPedido);
            _botaoGerarPedido.Click +=BotaoGerarPedidoClicado;

            _botaoEnviarEmail = FindViewById<Button>(Resource.Id.botaoEnviarEmail);
            _botaoEnviarEmail.Click +=BotaoEnviarEmailClicado;

            _painelMostrarItens = FindViewById<RelativeLayout>(Resource.Id.painelMostrarItens);
            _painelMostrarItens.Click += MostrarItensClicado;

            IniciarController();

            _formaDePagamentoView = FormaDePagamentoView.Make(this);

            _dataEmissao = FindViewById<EditText>(Resource.Id.dataEmissao);
            // The issue date gets a mandatory-value rule and a date rule; the third argument is an
            // int derived from a fixed string and identifies the field for CampoData.
            CampoData(_dataEmissao, Resources.GetString(Resource.String.edicaocampopedido_dataemissao), "EdicaoPedido:_dataEmissao".GetHashCode(),
                new ValidacaoObrigatorio(),
                new ValidacaoData());
            ConfigurarCampoCondicaoDePagamento(registro);
            _selecionadorContato = FindViewById<SelecionadorDeItensView>(Resource.Id.seletorContato);
            // Contact, carrier and sale-type selectors write the chosen option's id (and name
            // where kept) into the order; clearing writes 0 and an empty name and pushes the
            // cleared order back into the selector.
            _selecionadorContato.OnItemSelectedListener += (_, args) =>
            {
                var optionModel = args.First();
                registro.ContatoID = optionModel.Id;
                registro.ContatoNome = optionModel.Option;
            };
            _selecionadorContato.AoLimparClickListener += (_, __) =>
            {
                _pedido.ContatoID = 0;
                _pedido.ContatoNome = string.Empty;
                _selecionadorContato.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);
            };

            _selecionadorTransportadora = FindViewById<SelecionadorDeItensView>(Resource.Id.seletorTransportadora);
            _selecionadorTransportadora.ConfigurarSeletor(typeof(ConsultarOpcoesTransportadora).AssemblyQualifiedName, registro, _activityResultLauncherSeletorTransportadora.Launch, true);
            _selecionadorTransportadora.OnItemSelectedListener += (_, args) =>
            {
                var optionModel = args.First();
                registro.TransportadoraID = optionModel.Id;
                registro.TransportadoraNome = optionModel.Option;
            };
            _selecionadorTransportadora.AoLimparClickListener += (_, __) =>
            {
                _pedido.TransportadoraID = 0;
                _pedido.TransportadoraNome = string.Empty;
                _selecionadorTransportadora.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);
            };

            _selecionadorTipoDeVenda = FindViewById<SelecionadorDeItensView>(Resource.Id.seletorTipoDeVenda);
            _selecionadorTipoDeVenda.ConfigurarSeletor(typeof(ConsultarOpcoesTipoPedido).AssemblyQualifiedName, registro, _activityResultLauncherSeletorTipoDePedido.Launch, true);
            _selecionadorTipoDeVenda.OnItemSelectedListener += (_, args) =>
            {
                var optionModel = args.First();
                registro.TipoPedidoId = optionModel.Id;
            };
            _selecionadorTipoDeVenda.AoLimparClickListener += (_, __) =>
            {
                _pedido.TipoPedidoId = 0;
                _selecionadorTipoDeVenda.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);
                // Besides clearing, the sale-type selector is reloaded with the initial value
                // ConsultarOpcoesTipoPedido gives for the cleared order.
                _selecionadorTipoDeVenda.NotificarCarregarDados(ConsultarOpcoesTipoPedido.ValorInicial(_pedido));
            };

            var botaoDeEnderecoDeEntrega = FindViewById<LinearLayout>(Resource.Id.botaoEnderecoDeEntrega);
            botaoDeEnderecoDeEntrega.Click += EnderecoDeEntregaClicado;

            _textViewEnderecoEntrega = FindViewById<TextView>(Resource.Id.enderecoDeEntrega);
            _editTextValorFrete = FindViewById<EditText>(Resource.Id.valorFrete);
            // Freight gets the decimal mask for CamposEnum.ValorFrete; its change handler is
            // attached later by ConfigurarValorFrete.
            AplicarMascaraDecimal(CamposEnum.ValorFrete, _editTextValorFrete);

            _informacoesAdicionais = FindViewById<EditText>(Resource.Id.informacoesAdicionais);
            // Additional information is limited to 500 characters.
            CampoTextoLongoSemInputType(_informacoesAdicionais, new ValidacaoTexto { TamanhoMaximo = 500 });

            // The custom-field view receives one factory per field type; each factory inflates a
            // row, sets its label and validation and adds it to camposCustom_container.
            _camposCustomView = new CamposCustomView(
                this,
                GerarCampoTexto,
                GerarCampoData,
                GerarCampoHora,
                GerarCampoNumerico,
                GerarCampoListaDeValorUnico);
            _camposCustomView.ConfigurarCampos(registro);

            _scrollView = FindViewById<ScrollView>(Resource.Id.scrollViewEditarCadastro);
            _scrollView.SetOnTouchListener(new OnTouchListenerBlock(this));

            rootView = Window.DecorView.RootView;
            // Keyboard visibility listener on the root view; it receives this activity, which
            // implements MudouVisibilidade, and MostrarItensClicado reads its ExibirTeclado.
            _keyboardListener = new TecladoOnPreDrawListener(rootView, this);

            _textViewStatusDoPedido = FindViewById<TextView>(Resource.Id.textViewStatusDoPedido);
            _textViewStatusFaturamento = FindViewById<TextView>(Resource.Id.textViewStatusFaturamento);
            _produtosBloqueadosPorFaltaDeEstoque = new Dictionary<int, float>();
            _botoesPedido = FindViewById<LinearLayout>(Resource.Id.botoesPedido);
        }

        /// <summary>
        /// Builds the two parts of the last-used condition label: a fixed prefix in dark grey and
        /// the condition name in light green. Each span covers its whole string with
        /// ExclusiveExclusive, so text appended after it does not take the color.
        /// </summary>
        private (SpannableString, SpannableString) ObterTextoUltimaCondicaoPagamentoUtilizada(string nomeCondicaoPagamento)
        {
            var spanCinzaUltimaUtilizada = new ForegroundColorSpan(this.ObterCor(Resource.Color.cinza_escuro));
            var ultimaUtilizada = new SpannableString("Última utilizada: ");
            ultimaUtilizada.SetSpan(spanCinzaUltimaUtilizada, 0, ultimaUtilizada.Length(), SpanTypes.ExclusiveExclusive);
            var spanVerdeCondicaoPagamento = new ForegroundColorSpan(this.ObterCor(Resource.Color.verde_claro));
            var condicaoPagamento = new SpannableString(nomeCondicaoPagamento);
            condicaoPagamento.SetSpan(spanVerdeCondicaoPagamento, 0, condicaoPagamento.Length(), SpanTypes.ExclusiveExclusive);
            return (ultimaUtilizada, condicaoPagamento);
        }

        /// <summary>
        /// Tapping the label fetches the last-used condition from the view model, shows it in the
        /// selector or free-text input, then applies it to the order.
        /// </summary>
        private void UltimaCondicaoPagamentoClicado(object sender, EventArgs e)
        {
            var condicaoPagamentoSelecionada = _viewModel.BuscarUltimaCondicaoPagamento();
            ConfigurarEstadoInicialDaCondicaoDePagamento(condicaoPagamentoSelecionada);
            AtualizarPedidoComNovaCondicaoPagamento(condicaoPagamentoSelecionada);
        }

        /// <summary>
        /// The previous id and name are read before applying so AoSelecionarCondicaoDePagamento can
        /// put the old text back if the new condition is rejected. Afterwards the view model is
        /// told the condition changed, with the order's represented company id.
        /// </summary>
        private void AtualizarPedidoComNovaCondicaoPagamento(OptionModel optionModel)
        {
            var idCondicaoAnterior = registro.CondicaoPagamentoID;
            var nomeCondicaoAnterior = registro.CondicaoPagamento;
            AoSelecionarCondicaoDePagamento(idCondicaoAnterior, nomeCondicaoAnterior, optionModel);

            _viewModel.AtualizarCondicaoDePagamento(true, registro.RepresentadaID);
        }

        /// <summary>
        /// The controller receives the current registro and the guide callbacks;
        /// RecarregarObjetoPedido builds a new controller after each reload so it works with the
        /// reloaded instance.
        /// </summary>
        private void IniciarController()
        {
            _controller = new EdicaoPedidoController
                (_deviceContext,
                registro,
                GuiaInicial_SelecionarCliente,
                GuiaInicial_SelecionarRepresentada,
                GuiaInicial_AbrirCatalogo,
                GuiaInicial_EnviarEmail,
                GuiaInicial_AcessarOnline,
                DevLogGateway.LogarErro);
        }

        /// <summary>
        /// Reads the order by _idPedido as PedidoOnline from the local database.
        /// </summary>
        PedidoOnline ObterPedidoAtual()
        {
            return MobileBD.bd.GetItem<PedidoOnline>(_idPedido);
        }

        /// <summary>
        /// The view model decides from represented company and client whether payment is free text.
        /// The selector's last flag is the inverse of that answer, and the free-text input is shown
        /// only when free text applies.
        /// </summary>
        private void ConfigurarCampoCondicaoDePagamento(Pedido pedido)
        {
            var exibirCampoLivre = _viewModel.ExibirCampoLivreCondicaoDePagamento(registro.RepresentadaID, registro.ClienteID);

            _tilCondicaoDePagamentoTextoLivre = FindViewById<TextInputLayout>(Resource.Id.textInputCondicaoDePagamentoTextoLivre);
            _selecionadorCondicaoDePagamento = FindViewById<SelecionadorDeItensView>(Resource.Id.seletorCondicaoDePagamento);

            _selecionadorCondicaoDePagamento.ConfigurarSeletor(
                typeof(ConsultarOpcoesCondicaoDePagamento).AssemblyQualifiedName,
                registro,
                _activityResultLauncherSeletorCondicaoDePagamento.Launch,
                !exibirCampoLivre);
            
            _selecionadorCondicaoDePagamento.OnItemSelectedListener += async (_, args) =>
            {
                // A selection waits 500 ms before being applied to the order.
                await Task.Delay(500);
                AtualizarPedidoComNovaCondicaoPagamento(args.First());
            };
            _selecionadorCondicaoDePagamento.AoLimparClickListener += (_, __) =>
            {
                // Clearing applies an option with id 0, which skips the minimum-value check in
                // SaldoFlexECondicaoPagamentoSaoValidos, and asks the selector to reset its field.
                AoSelecionarCondicaoDePagamento(_pedido.CondicaoPagamentoID, _pedido.CondicaoPagamento, new OptionModel(0, string.Empty, false, true), true);
            };

            _tilCondicaoDePagamentoTextoLivre?.ExibirView(exibirCampoLivre);
        }

        /// <summary>
        /// Applies a payment condition. A new model is derived with the chosen id and checked for
        /// saldo flex and the condition's minimum value; if rejected, the selector shows
        /// nomeCondicaoAnterior again and nothing is saved. If accepted, model, summary and
        /// database are updated and the saved Pedido becomes the shared instance. A null
        /// condicaoSelecionada reuses the order's current id and name.
        /// </summary>
        private void AoSelecionarCondicaoDePagamento(int idCondicaoAnterior, string nomeCondicaoAnterior = null, OptionModel condicaoSelecionada = null, bool resetarCampo = false)
        {
            var idCondicao = condicaoSelecionada?.Id ?? _pedido.CondicaoPagamentoID;
            var nomeCondicao = condicaoSelecionada?.Text ?? _pedido.CondicaoPagamento;
            var novoModeloPedido = _viewModel.ModeloPedido.AlterarCondicaoPagamento(condicaoPagamentoId: idCondicao);

            if (!SaldoFlexECondicaoPagamentoSaoValidos(novoModeloPedido))
            {
                _selecionadorCondicaoDePagamento?.ConfigurarTextoInicial(nomeCondicaoAnterior);
                return;
            }

            _selecionadorCondicaoDePagamento?.AtualizarDadosDaClasseDeConfiguracao(_pedido, resetarCampo);
            _viewModel.ModeloPedido = novoModeloPedido;
            _resumoItensPedidoFragment?.AtualizarDadosDoPedido(_coordinatorBottomSheet, _botoesPedido, _viewModel.ModeloPedido, _produtosBloqueadosPorFaltaDeEstoque);

            // The model is converted onto _pedido, then id and name from the chosen option are
            // written before the order and its items are saved in one transaction.
            var pedidoAtualizado = Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaPedido(_viewModel.ModeloPedido, _pedido);
            pedidoAtualizado.CondicaoPagamentoID = idCondicao;
            pedidoAtualizado.CondicaoPagamento = nomeCondicao;
            pedidoAtualizado.SalvarPedidoEItensEmTransacao();
            SincronizarInstanciasDePedidoERegistro(pedidoAtualizado);
        }

        /// <summary>
        /// Returns false at the first failing rule. Saldo flex is checked first, and that use case
        /// shows its own error through SaldoFlexInsuficientePresenter. Then, only for a non-zero
        /// condition id, the total in products is checked against the condition's ValorMinimo; an
        /// unknown condition id returns false without a message. When the minimum check fails, the
        /// alert gets the formatted total, the formatted minimum and the condition name as format
        /// arguments 0, 1 and 2.
        /// </summary>
        private bool SaldoFlexECondicaoPagamentoSaoValidos(ModeloPedido modeloPedido)
        {
            var saldoFlexDoColaborador = ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase.Executar(
                new SaldoFlexInsuficientePresenter(this), 
                new PedidoStruct(
                    id: modeloPedido.Id,
                    representadaId: modeloPedido.Representada.Id,
                    empresaId: modeloPedido.EmpresaId,
                    criadorId: modeloPedido.CriadorId,
                    status: _pedido.Status,
                    totalSaldoFlex: modeloPedido.TotalSaldoFlex
                ));

            if (!saldoFlexDoColaborador)
                return false;

            if (modeloPedido.CondicaoPagamentoId != 0)
            {
                try
                {
                    var condicaoPagamento = CondicaoPagamentoSQLiteGatewayFactory.Make(modeloPedido.EmpresaId).BuscarCondicaoDePagamentoPorID(modeloPedido.CondicaoPagamentoId);
                    if (!VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make().Executar(modeloPedido.TotalEmProdutos, condicaoPagamento.ValorMinimo))
                    {
                        var totalPedido = modeloPedido.TotalEmProdutosFormatado;
                        var valorMinimo = CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(condicaoPagamento.ValorMinimo);
                        TaskExceptions.TentarExecutar(_alertView.ExibirMensagem(
                            VerificarValorMinimoCondicaoDePagamentoUsecase.TituloMensagemValidacao,
                            string.Format(VerificarValorMinimoCondicaoDePagamentoUsecase.DescricaoMensagemValidacao, totalPedido, valorMinimo, condicaoPagamento.Nome),
                            VerificarValorMinimoCondicaoDePagamentoUsecase.BotaoMensagemValidacao));
                        return false;
                    }
                }
                catch (CondicaoPagamentoInexistenteException)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns both references; after SincronizarInstanciasDePedidoERegistro they point to the
        /// same object.
        /// </summary>
        private IEnumerable<Pedido> ObterPedidos()
        {
            return new[] { _pedido, registro };
        }

        /// <summary>
        /// Hides the represented-company button only for an industry account whose order already
        /// has one. A lifted comparison of null with 0 is false in C#, so null and 0 both keep it
        /// visible: IsIndustria with id 7 hides it, IsIndustria with null shows it.
        /// </summary>
        private bool ObterVisibilidadeDoBotaoDaRepresentada(int? representadaId = 0)
        {
            if (Sessao.sessao.EmpresaLogada.IsIndustria && representadaId > 0)
                return false;
            return true;
        }

        private void EnderecoDeEntregaClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(EnderecoDeEntregaClicadoAsync());
        }
        /// <summary>
        /// After pending freight settles it does nothing without a loaded client; otherwise it
        /// opens the address list with the client id, the model's delivery address id (0 when there
        /// is none) and this screen's type name. The choice returns through
        /// CallbackOnActivityResultEnderecoEntrega.
        /// </summary>
        private async Task EnderecoDeEntregaClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            if (_clientePedido == null)
                return;

            var intent = new Intent(this, typeof(ListagemEnderecoDeEntregaActivity));
            var bundle = new Bundle();
            bundle.PutInt("clienteId", registro.ClienteID);
            bundle.PutInt("enderecoEntregaId", _viewModel.ModeloPedido.EnderecoEntrega.Id.GetValueOrDefault());
            bundle.PutString("activityPai", GetType().Name);
            intent.PutExtras(bundle);
            _activityResultLauncherEnderecoEntrega.Launch(intent);
        }

        /// <summary>
        /// Hides the "show items" panel, and only when the order has items creates the summary
        /// fragment once (subscribing its discount and saldo flex events), shows it and shows the
        /// panel again. An existing fragment is always refreshed with the current model and stock
        /// blocks. Setting the fragment to null elsewhere makes the next call build a new one.
        /// </summary>
        private void CriarResumoItensDoPedido(Pedido pedido)
        {
            _painelMostrarItens.Visibility = ViewStates.Gone;
            _coordinatorBottomSheet = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorBottomSheet);

            if (pedido.Itens.Any())
            {
                if (_resumoItensPedidoFragment == null)
                {
                     _resumoItensPedidoFragment = new ResumoItensPedidoFragment();
                     _resumoItensPedidoFragment.DescontosEmLoteClicado += BotaoDescontosEAcrescimosClicado;
                    _resumoItensPedidoFragment.SaldoFlexClicado += AoClicarNoSaldoFlex;
                    _resumoItensPedidoFragment.Popular(this, ItemPedidoSelecionado, _coordinatorBottomSheet, _viewModel.ModeloPedido, LayoutInflater, true, _possuiAcessoAoSaldoFlex);
                    _resumoItensPedidoFragment.DescontosView = _descontosView;
                }
                _fragmentDispatcher.ExibirFragmentoSeTelaResumida(_resumoItensPedidoFragment);
                _painelMostrarItens.Visibility = ViewStates.Visible;
            }

            _resumoItensPedidoFragment?.AtualizarDadosDoPedido(_coordinatorBottomSheet, _botoesPedido, _viewModel.ModeloPedido, _produtosBloqueadosPorFaltaDeEstoque);
        }

        /// <summary>
        /// Items are editable only with both client and represented company loaded and the order
        /// not yet sent online, that is OnlineNumero equal to 0.
        /// </summary>
        private bool LiberarEdicaoDosItens()
        {
            return _clientePedido != null && _representadaPedido != null && _pedido.OnlineNumero == 0;
        }

        #region Guia Inicial

        /// <summary>
        /// The controller decides which step applies and calls one of the GuiaInicial_ callbacks
        /// passed in IniciarController.
        /// </summary>
        public void GuiaInicial()
        {
            _controller.VerificarGuiaInicial();
        }

        /// <summary>
        /// Guide step for choosing the client. It stops any running animation, blocks scrolling and
        /// places a hand on the button's center in window coordinates: a button at (40, 300) sized
        /// 200 by 80 gives (140, 340). The set plays positioning, an 800 ms fade-in that presses
        /// the button, then, 600 ms later, an 800 ms fade-out that releases it and at its start
        /// unblocks scrolling and calls MatarAnimacao. Any exception ends the step silently.
        /// _guiaSelecionarCliente makes the next client list open with selection feedback.
        /// </summary>
        public void GuiaInicial_SelecionarCliente()
        {
            try
            {
                MatarAnimacao();
                _guiaSelecionarCliente = true;
                InitShowcase();
                BloquearScroll();

                int[] coordinatesOfBotaoCliente = new int[2];
                _botaoCliente.GetLocationInWindow(coordinatesOfBotaoCliente);

                int x = coordinatesOfBotaoCliente[0] + _botaoCliente.Width / 2;
                int y = coordinatesOfBotaoCliente[1] + _botaoCliente.Height / 2;

                var setupHand = _showcaseView.SetUpHand(x, y);
                var fadeInHand = _showcaseView.FadeInHand(duration: 800, atEnd: null, atStart: () =>
                {
                    _botaoCliente.Pressed = true;
                });
                var fadeOutHand = _showcaseView.FadeOutHand(duration: 800, atEnd: () =>
                {
                    _botaoCliente.Pressed = false;
                }, atStart: () =>
                {
                    DesbloquearScroll();
                    MatarAnimacao();
                });

                fadeOutHand.StartDelay = 600;

                var animations = new AnimatorSet();
                animations.PlaySequentially(setupHand, fadeInHand, fadeOutHand);

                _currentAnimation = animations;
                _currentAnimation.Start();
            }
            catch {}
        }

        /// <summary>
        /// Same sequence aimed at the represented-company button; _guiaSelecionarRepresentada is
        /// passed to the next list opening and then cleared.
        /// </summary>
        public void GuiaInicial_SelecionarRepresentada()
        {
            try
            {
                MatarAnimacao();
                _guiaSelecionarRepresentada = true;
                InitShowcase();
                BloquearScroll();

                int[] coordinatesOfBotaoRepresentada = new int[2];
                _botaoRepresentada.GetLocationInWindow(coordinatesOfBotaoRepresentada);

                int x = coordinatesOfBotaoRepresentada[0] + _botaoRepresentada.Width / 2;
                int y = coordinatesOfBotaoRepresentada[1] + _botaoRepresentada.Height / 2;

                var setupHand = _showcaseView.SetUpHand(x, y);
                var fadeInHand = _showcaseView.FadeInHand(duration: 800, atEnd: null, atStart: () =>
                {
                    _botaoRepresentada.Pressed = true;
                });
                var fadeOutHand = _showcaseView.FadeOutHand(duration: 800, atEnd: () =>
                {
                    _botaoRepresentada.Pressed = false;
                }, atStart: () =>
                {
                    DesbloquearScroll();
                    MatarAnimacao();
                });

                fadeOutHand.StartDelay = 600;

                var animations = new AnimatorSet();
                animations.PlaySequentially(setupHand, fadeInHand, fadeOutHand);

                _currentAnimation = animations;
                _currentAnimation.Start();
            }
            catch {}
        }


        /// <summary>
        /// Guide step for the catalog button. When the content is taller than the viewport, the
        /// scroll is animated from its current position to 50 px above the top of the button's
        /// parent, and the tip follows; content of 2400 px, a viewport of 1600 px and a parent top
        /// of 1800 px give a target of 1750. Otherwise the tip is shown at once.
        /// </summary>
        public void GuiaInicial_AbrirCatalogo()
        {
            try
            {
                MatarAnimacao();
                InitShowcase();
                BloquearScroll();

                if (_scrollViewCadastro.GetChildAt(0).MeasuredHeight - _scrollViewCadastro.MeasuredHeight > 0)
                {
                    var whereIWasScrollY = _scrollViewCadastro.ScrollY;
                    var whereIWillScrollY = ((_botaoProdutos.Parent as View).Top - 50);

                    var currentAnimation = _showcaseView.AnimateYScrollView
                        (_scrollViewCadastro, whereIWasScrollY, whereIWillScrollY,
                        1000, null, () => GuiaInicial_AbrirCatalogo_ShowTip());
                    currentAnimation.StartDelay = 300;

                    _currentAnimation = currentAnimation;
                    _currentAnimation.Start();
                }
                else
                {
                    GuiaInicial_AbrirCatalogo_ShowTip();
                }
            }
            catch {}
        }

        /// <summary>
        /// Points the hand at the catalog button with the same timing as the other steps; the
        /// fade-out's start unblocks scrolling.
        /// </summary>
        public void GuiaInicial_AbrirCatalogo_ShowTip()
        {
            try
            {
                int[] coordinatesOfBotaoCatalogo = new int[2];
                _botaoProdutos.GetLocationInWindow(coordinatesOfBotaoCatalogo);

                int x = coordinatesOfBotaoCatalogo[0] + _botaoProdutos.Width / 2;
                int y = coordinatesOfBotaoCatalogo[1] + _botaoProdutos.Height / 2;

                var setupHand = _showcaseView.SetUpHand(x, y);
                var fadeInHand = _showcaseView.FadeInHand(duration: 800, atEnd: null, atStart: () =>
                {
                    _botaoProdutos.Pressed = true;
                });
                var fadeOutHand = _showcaseView.FadeOutHand(duration: 800, atEnd: () =>
                {
                    _botaoProdutos.Pressed = false;
                }, atStart: () =>
                {
                    DesbloquearScroll();
                    MatarAnimacao();
                });

                fadeOutHand.StartDelay = 600;

                var animations = new AnimatorSet();
                animations.PlaySequentially(setupHand, fadeInHand, fadeOutHand);

                _currentAnimation = animations;
                _currentAnimation.Start();
            }
            catch {}
        }

        /// <summary>
        /// Guide step for e-mail: when the content overflows, the scroll is animated toward the
        /// content's full height before the tip; otherwise the tip is shown at once.
        /// </summary>
        public void GuiaInicial_EnviarEmail()
        {
            try
            {
                MatarAnimacao();
                InitShowcase();
                BloquearScroll();

                if (_scrollViewCadastro.GetChildAt(0).MeasuredHeight - _scrollViewCadastro.MeasuredHeight > 0)
                {
                    var whereIWasScrollY = _scrollViewCadastro.ScrollY;
                    var whereIWillScrollY = _scrollViewCadastro.GetChildAt(0).MeasuredHeight;

                    var currentAnimation = _showcaseView.AnimateYScrollView(
                        _scrollViewCadastro, whereIWasScrollY, whereIWillScrollY, 1000, null,
                        () => GuiaInicial_EnviarEmail_ShowTip());
                    currentAnimation.StartDelay = 300;
                    _currentAnimation = currentAnimation;
                    _currentAnimation.Start();
                }
                else
                {
                    GuiaInicial_EnviarEmail_ShowTip();
                }
            }
            catch {}
        }

        /// <summary>
        /// Highlights the e-mail button with a circle and no button, using the explanation title
        /// and text; closing it runs MatarAnimacao.
        /// </summary>
        void GuiaInicial_EnviarEmail_ShowTip()
        {
            try
            {
                BloquearScroll();
                _showcaseView.mOptions.noButton = true;
                _showcaseView.mOptions.noCircle = false;

                _showcaseView.InsertShowcaseView(_botaoEnviarEmail, this,
                    Resources.GetString(Resource.String.pedido_explicar_envio_email_explicacao_titulo),
                    Resources.GetString(Resource.String.pedido_explicar_envio_email_explicacao_texto),
                    MatarAnimacao);

                var currentAnimation = _showcaseView.FadeInShowcaseView(duration: 500);
                _currentAnimation = currentAnimation;
                _currentAnimation.Start();
            }
            catch { }
        }

        /// <summary>
        /// Highlights the action-menu item with a button and no circle. OverrideButtonClick
        /// receives this activity as click listener, so the button leads to OnClick.
        /// </summary>
        public void GuiaInicial_AcessarOnline()
        {
            try
            {
                MatarAnimacao();
                InitShowcase();
                BloquearScroll();

                _showcaseView.mOptions.noButton = false;
                _showcaseView.mOptions.noCircle = true;

                _showcaseView.mOptions.buttonText = "Legal, me mostre o Sistema Online!";
                _showcaseView.InsertShowcaseView(FindViewById(Resource.Id.menuOpcaoItemAcao), this,
                    Resources.GetString(Resource.String.pedido_acessar_online_explicacao_texto),
                    Resources.GetString(Resource.String.pedido_acessar_online_explicacao_titulo),
                    MatarAnimacao);
                _showcaseView.OverrideButtonClick(this);

                var currentAnimation = _showcaseView.FadeInShowcaseView(duration: 500);
                _currentAnimation = currentAnimation;
                _currentAnimation.Start();
            }
            catch { }
        }

        /// <summary>
        /// Click handler for the guide's button: stops the guide, reads the logged-in seller from
        /// the local database, builds the online login URL with the seller's trimmed e-mail and
        /// opens it in another app. When no app can open it, the error is only logged.
        /// </summary>
        public async void OnClick(View view)
        {
            MatarAnimacao();

            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            var intent = UtilsAndroid.CriarAberturaUrl(await ObterUrlDaAplicacao.ExecutarAsync("/login/?email=" + colaborador.Email.Trim()));
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        void BloquearScroll()
        {
            _scrollViewBlocked = true;
        }

        void DesbloquearScroll()
        {
            _scrollViewBlocked = false;
        }

        /// <summary>
        /// Can be called any number of times: it unblocks scrolling, cancels the animation if it is
        /// running, disposes it, and hides and removes the showcase overlay. Both fields are set to
        /// null, so InitShowcase creates a fresh overlay next time. Errors are swallowed.
        /// </summary>
        void MatarAnimacao()
        {
            try
            {
                DesbloquearScroll();
                if (_currentAnimation != null)
                {
                    if (_currentAnimation.IsRunning)
                    {
                        _currentAnimation.Cancel();
                    }
                    _currentAnimation.Dispose();
                    _currentAnimation = null;
                }
                if (_showcaseView != null)
                {
                    _showcaseView.Hide();
                    _showcaseView.RemoveFromParent();
                    _showcaseView = null;
                }
            }
            catch {}
        }

        /// <summary>
        /// Creates the overlay only when none exists, so consecutive steps share it until
        /// MatarAnimacao removes it.
        /// </summary>
        void InitShowcase()
        {
            try
            {
                if (_showcaseView == null)
                    _showcaseView = new ShowcaseView(this);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// With the ConfigChanges flags the activity keeps its views on rotation, and the guide is
        /// stopped because its hand positions were measured for the old layout.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            MatarAnimacao();
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Runs on the loading task. A sent order (OnlineNumero above 0) opens the read-only screen
        /// and this one finishes; an id of 0 becomes a new unsaved order. It then sets company and
        /// origin, loads client and represented company, builds the model and caches display values
        /// for ExibirDados. Saldo flex access must be known before CarregarModeloPedido, and the
        /// model must exist before ConfigurarClientePedido and ConfigurarEnderecoDeEntrega read it.
        /// </summary>
        protected override void CarregarDados(Pedido pedido)
        {
            if (pedido.OnlineNumero > 0)
            {
                var intent = new Intent(this, typeof(ModoVisualizacaoPedido));
                intent.PutExtra(ChaveParametroRegistroId, pedido.ID);
                this.StartActivity(intent);
                _navegouParaModoVisualizacaoPedido = true;
                this.Finish();
                return;
            }

            if (pedido.ID == 0)
            {
                pedido = PedidoService.CriarPedidoSemSalvar();
                registro = pedido;
            }
            // The order list is told whether it has to refresh, but only when no other screen has
            // asked it for anything yet. A new unsaved order needs no refresh.
            if (NavegarParaListagemPedidos.AcaoAoAbrirATela == AcaoAoAbrirATela.Nenhuma)
            {
                NavegarParaListagemPedidos.AcaoAoAbrirATela = pedido.ID == 0 ? AcaoAoAbrirATela.Nenhuma : AcaoAoAbrirATela.AtualizarPedido;
            }

            _pedido = pedido;
            _pedido.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
            // Origem is set to 2 on each load, replacing whatever was stored.
            _pedido.Origem = 2;

            _possuiAcessoAoSaldoFlexUseCase = PossuiAcessoAoSaldoFlexUseCaseFactory.Make();
            _possuiAcessoAoSaldoFlex = _possuiAcessoAoSaldoFlexUseCase.Executar(_pedido);

            // A missing client row is logged with its id but does not stop loading; _clientePedido
            // stays null, which keeps items non-editable and the address screen closed.
            if (_pedido.ClienteID > 0)
            {
                _clientePedido = MobileBD.bd.GetItem<Cliente>(_pedido.ClienteID);
                if (_clientePedido == null)
                {
                    var erro = new NullReferenceException("Carregando _clientePedido do Banco");
                    var tags = new Dictionary<string, string>();
                    tags.Add("_pedido.ClienteID", $"{_pedido.ClienteID}");
                    DevLogGateway.LogarErro(erro, tags);
                }
            }
            // The represented company is shown later by ExibirDados, which checks
            // _deveAtualizarRepresentadaPedido.
            if (_pedido.RepresentadaID > 0)
            {
                _representadaPedido = MobileBD.bd.GetItem<Representada>(_pedido.RepresentadaID);
                _deveAtualizarRepresentadaPedido = true;
            }
            CarregarModeloPedido();
            ConfigurarClientePedido();
            _deveMostrarBotaoRepresentada = ObterVisibilidadeDoBotaoDaRepresentada(_representadaPedido?.ID);
            // An unset issue date (the DateTime default) is shown as today.
            var dataASerApresentada = pedido.DataEmissao == default(DateTime) ? DateTime.Today : pedido.DataEmissao;
            _textoDataEmissao = Formatacao.DataSimples(dataASerApresentada);
            ConfigurarEnderecoDeEntrega();
            ConfigurarValorFrete();
            _textoInformacoesAdicionais = (_pedido.InformacoesAdicionais ?? string.Empty).Trim();

            // Seller selector: a choice is checked against saldo flex in AtribuirVendedorAsync;
            // clearing gives the order back to the logged-in seller and reloads the selector's
            // initial value.
            _selecionadorVendedor = FindViewById<SelecionadorDeItensView>(Resource.Id.seletorVendedor);
            _selecionadorVendedor.ConfigurarSeletor(typeof(ConsultarOpcoesVendedores).AssemblyQualifiedName, registro, _activityResultLauncherSeletorVendedor.Launch, true);
            _selecionadorVendedor.OnItemSelectedListener += (_, args) =>
            {
                var optionModel = args.First();
                TaskExceptions.TentarExecutar(AtribuirVendedorAsync(optionModel.Id));
            };
            _selecionadorVendedor.AoLimparClickListener += (_, __) =>
            {
                _pedido.CriadorID = Sessao.sessao.ColaboradorId;
                _selecionadorVendedor.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);
                _selecionadorVendedor?.NotificarCarregarDados(ConsultarOpcoesVendedores.ValorInicial(registro));
            };

            // The last-used condition hint is requested only when both client and represented
            // company are known.
            if (_clientePedido != null && _representadaPedido != null)
                _viewModel.ConfigurarCampoUltimaCondicaoPagamentoUtilizada(_clientePedido.ID, _representadaPedido.ID);

            _pedidoPresenter = new PedidoPresenter();
            ValidarPedidoDuplicado();

            _alertView = AlertViewFactory.Make();

            _pdfDoPedido = PdfDoPedidoFactory.Make(this, CodigoPermissoesPdf);
        }

        /// <summary>
        /// The check runs on a worker thread. A valid change goes to registro and the model;
        /// otherwise a message built from the result is shown and the selector is refreshed from
        /// _pedido, which still has the previous seller.
        /// </summary>
        private async Task AtribuirVendedorAsync(int colaboradorID)
        {
            var resultado = await Task.Run(() => ValidarSaldoFlexNaTrocaDeVendedorUseCase.Executar(_pedido.ID, colaboradorID));
            if (resultado == ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.Valido)
            {
                registro.CriadorID = colaboradorID;

                AlterarVendedorModelo(colaboradorID);
                _selecionadorVendedor.AtualizarDadosDaClasseDeConfiguracao(registro);
                return;
            }

            var mensagem = ObterMensagemDeAoTrocarVendedorDoPedidoUseCase.Executar(_pedido, colaboradorID, resultado);
            TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Saldo flex insuficiente", mensagem, "OK"));
            _selecionadorVendedor.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);
        }

        /// <summary>
        /// Caches the formatted freight for ExibirDados and attaches the change handler.
        /// </summary>
        private void ConfigurarValorFrete()
        {
            _textoValorFrete = CamposDoPedido.ValorFrete.Apresentar(_pedido.ValorFrete);
            _editTextValorFrete.AfterTextChanged -= AtualizarValorDoFrete();
            _editTextValorFrete.AfterTextChanged += AtualizarValorDoFrete();
        }

        /// <summary>
        /// Returns a new handler each call. On every text change it cancels the previous completion
        /// source, creates a new one, parses the text (blank text gives null) and hands the apply
        /// step to Throttle with _ctsCampos; exceptions are logged.
        /// </summary>
        private EventHandler<Android.Text.AfterTextChangedEventArgs> AtualizarValorDoFrete()
        {
            return (_, __) =>
            {
                try
                {
                    _tcsThrottle?.TrySetCanceled();
                    _tcsThrottle = new TaskCompletionSource<object>();
                    var valorFrete = !string.IsNullOrWhiteSpace(_editTextValorFrete.Text) ? CamposDoPedido.ValorFrete.Validar(_editTextValorFrete.Text) : (decimal?)null;
                    this.Throttle(ref _ctsCampos, () => AtualizarValorDoFrete(valorFrete));
                }
                catch (Exception exception)
                {
                    DevLogGateway.LogarErro(exception);
                }
            };
        }

        /// <summary>
        /// Writes freight into order and model, then on the UI thread recalculates discount
        /// policies and saldo flex and refreshes the summary. Completing _tcsThrottle releases any
        /// action waiting in AguardarTarefaDoThrottle.
        /// </summary>
        private void AtualizarValorDoFrete(decimal? valorFrete)
        {
            _pedido.ValorFrete = valorFrete;
            _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarValorDoFrete(valorFrete);
            RunOnUiThread(() =>
            {
                AtualizarPoliticaDeDescontosESaldoFlex();
                _resumoItensPedidoFragment?.AtualizarDadosDoPedido(_coordinatorBottomSheet, _botoesPedido, _viewModel.ModeloPedido, _produtosBloqueadosPorFaltaDeEstoque);
            });
            _tcsThrottle.TrySetResult(null);
        }

        /// <summary>
        /// An order with its own delivery address id shows the model's formatted address.
        /// Otherwise, when a client exists, the client's address is copied into _enderecoDeEntrega
        /// and the igual_do_cliente text is shown; with no client nothing changes.
        /// </summary>
        private void ConfigurarEnderecoDeEntrega()
        {
            if (_pedido != null && (_pedido.EnderecoEntregaId ?? 0) != 0)
            {
                _textoEnderecoEntrega = _viewModel.ModeloPedido.EnderecoEntrega.EnderecoFormatado;
                return;
            }
            if (_clientePedido == null)
                return;

            _enderecoDeEntrega = new EnderecoDeEntregaStruct()
            {
                EnderecoEntregaCep = _clientePedido.CEP,
                EnderecoEntregaCidade = _clientePedido.Cidade,
                EnderecoEntregaComplemento = _clientePedido.Complemento,
                EnderecoEntregaEndereco = _clientePedido.Rua,
                EnderecoEntregaEstado = _clientePedido.Estado,
                EnderecoEntregaNumero = _clientePedido.Numero,
            };
            _textoEnderecoEntrega = Resources.GetString(Resource.String.igual_do_cliente);
        }

        /// <summary>
        /// Persists the form. Values held by views (free-text condition, seller, payment method)
        /// are copied into pedido first; extra fields come from the view-model selectors when the
        /// beta is on, else from the older custom views. The model is then converted onto _pedido,
        /// header fields are copied from pedido, and the order with items, single-value fields and
        /// multi-value fields are saved in that order. The nav_pedidos route is put on the intent
        /// for the drawer.
        /// </summary>
        protected override void SalvarRegistro(Pedido pedido)
        {
            if (_viewModel.ExibirCampoLivreCondicaoDePagamento(pedido.RepresentadaID, pedido.ClienteID))
            {
                _tilCondicaoDePagamentoTextoLivre?.AtualizarInstanciaDoPedido(pedido);
            }
            _campoSelecionarVendedor?.AtualizarInstanciaDoPedido(pedido);
            _formaDePagamentoView.NotificarSalvarRegistro(pedido);

            var camposCustom = new List<CampoCustomPedido>();
            var camposCustomMultiplaSelecao = new List<CampoCustomPedido>();

            if (_exibirNovosSeletoresCamposExtras)
            {
                camposCustom.AddRange(_viewModel.Seletores.ObterCamposDeSelecaoSimplesParaSalvarRegistro(registro.ID));
                camposCustomMultiplaSelecao.AddRange(_viewModel.Seletores.ObterCamposDeSelecaoMultiplaParaSalvarRegistro());
            }
            else
            {
                if (_camposCustomView != null)
                {
                    camposCustom.AddRange(_camposCustomView.ObterCamposParaSalvarRegistro(pedido));
                }

                if (_camposCustomListaMultiplaView != null)
                {
                    camposCustomMultiplaSelecao.AddRange(_camposCustomListaMultiplaView.ObterCamposParaSalvarRegistro(pedido));
                }
            }

            var pedidoAtualizado = Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaPedido(_viewModel.ModeloPedido, _pedido);
            AtualizarDadosDoPedido(pedido, pedidoAtualizado);
            pedidoAtualizado.SalvarPedidoEItensEmTransacao();
            pedidoAtualizado.Salvar(camposCustom);
            pedidoAtualizado.SalvarCamposDeValorMultiplo(camposCustomMultiplaSelecao);
            Intent.PutExtra(DrawerActivity.ChaveNovaRota, Resource.Id.nav_pedidos);
        }

        /// <summary>
        /// Copies header values from the form onto the converted order. Today is the fallback
        /// passed to the date parser, and the delivery address is copied only after
        /// _enderecoDeEntrega was set from a client or a chosen address.
        /// </summary>
        void AtualizarDadosDoPedido(Pedido pedido, Pedido pedidoAtualizado)
        {
            pedidoAtualizado.DataEmissao = Formatacao.ParseDataSimples(_dataEmissao.Text, DateTime.Today);
            pedidoAtualizado.TipoPedidoId = pedido.TipoPedidoId;
            pedidoAtualizado.CriadorID = pedido.CriadorID;
            pedidoAtualizado.ContatoID = pedido.ContatoID;
            pedidoAtualizado.ContatoNome = pedido.ContatoNome;
            pedidoAtualizado.TransportadoraID = pedido.TransportadoraID ;
            pedidoAtualizado.TransportadoraNome = pedido.TransportadoraNome;
            pedidoAtualizado.CondicaoPagamento = pedido.CondicaoPagamento;
            pedidoAtualizado.FormaPagamentoID = pedido.FormaPagamentoID;
            
            if (_enderecoDeEntrega != null)
            {
                pedidoAtualizado.EnderecoEntregaId = _enderecoDeEntrega.EnderecoEntregaId;
                pedidoAtualizado.EnderecoEntregaNumero = _enderecoDeEntrega.EnderecoEntregaNumero;
                pedidoAtualizado.EnderecoEntregaEndereco = _enderecoDeEntrega.EnderecoEntregaEndereco;
                pedidoAtualizado.EnderecoEntregaComplemento = _enderecoDeEntrega.EnderecoEntregaComplemento;
                pedidoAtualizado.EnderecoEntregaEstado = _enderecoDeEntrega.EnderecoEntregaEstado;
                pedidoAtualizado.EnderecoEntregaCep = _enderecoDeEntrega.EnderecoEntregaCep;
                pedidoAtualizado.EnderecoEntregaCidade = _enderecoDeEntrega.EnderecoEntregaCidade;
                pedidoAtualizado.EnderecoEntregaBairro = _enderecoDeEntrega.EnderecoEntregaBairro;
            }
            pedidoAtualizado.InformacoesAdicionais = _informacoesAdicionais.Text.Trim();
        }

        /// <summary>
        /// Points _pedido, registro and _idPedido at one instance after any step that creates a new
        /// Pedido, so later reads through any of them see the same data.
        /// </summary>
        private void SincronizarInstanciasDePedidoERegistro(Pedido pedido)
        {
            _pedido = pedido;
            registro = pedido;
            _idPedido = pedido.ID;
        }

        private void AtualizarPoliticaDeDescontosESaldoFlex()
        {
            AtualizarPoliticaDeDescontosESaldoFlex(_pedido);
        }

        /// <summary>
        /// Recalculates discount policies and saldo flex into a new Pedido, makes it the shared
        /// instance and re-checks whether the discounts button should show.
        /// </summary>
        private void AtualizarPoliticaDeDescontosESaldoFlex(Pedido pedido)
        {
            var pedidoAtualizado = CalcularPoliticasDeDescontoESaldoFlex(pedido);

            SincronizarInstanciasDePedidoERegistro(pedidoAtualizado);
            TaskExceptions.TentarExecutar(_descontosView.VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync());
        }

        /// <summary>
        /// The policy use case returns a general type that is cast to Pedido; saldo flex values are
        /// then written into items and order.
        /// </summary>
        private Pedido CalcularPoliticasDeDescontoESaldoFlex(Pedido pedido)
        {
            var pedidoAtualizado = (Pedido)_atualizarPoliticasDeDescontoDoPedidoUsecase.Executar(pedido);
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedidoAtualizado);
            return pedidoAtualizado;
        }

        /// <summary>
        /// After a duplication, intent flags choose one toast: both flags give a combined message,
        /// otherwise the message for whichever flag is set, and no flag shows nothing.
        /// </summary>
        private void ValidarPedidoDuplicado()
        {
            var existeProdutosExcluidos = Intent.GetBooleanExtra("ExisteProdutosExcluidosNaoCopiados", false);
            var existeClienteExcluido = Intent.GetBooleanExtra("ExisteClienteExcluidoNaoCopiado", false);
            string mensagemToast = string.Empty;

            if (existeClienteExcluido && existeProdutosExcluidos)
                mensagemToast = Resources.GetString(Resource.String.cliente_excluido_e_produtos_nao_copiados);
            else if (existeClienteExcluido)
                mensagemToast = Resources.GetString(Resource.String.cliente_selecionado_excluido);
            else if(existeProdutosExcluidos)
                mensagemToast = Resources.GetString(Resource.String.produtos_excluidos_nao_copiados);

            if (mensagemToast != string.Empty)
            {
                RunOnUiThread(() =>
                {
                    var toast = Toast.MakeText(this, mensagemToast, ToastLength.Long);
                    toast?.Show();
                });
            }
        }

        #region Cliente e Representada
        private void AbrirSelecaoCliente()
        {
            TaskExceptions.TentarExecutar(AbrirSelecaoClienteAsync());
        }

        /// <summary>
        /// The extras ask the list to return a client for an order and say whether to give the
        /// guide's feedback; the guide flag is cleared after launching, so only the first opening
        /// after the guide gets it.
        /// </summary>
        private async Task AbrirSelecaoClienteAsync()
        {
            await AguardarTarefaDoThrottle();
            var novoIntent = new Intent(this, typeof(global::App.Droid.Clientes.ListagemClientes));
            novoIntent.PutExtra("SelecionarRegistro", true);
            novoIntent.PutExtra("SelecionandoClienteParaPedido", true);
            novoIntent.PutExtra("FeedbackSelecao", _guiaSelecionarCliente);
            _activityResultLauncherSelecionarCliente.Launch(novoIntent);
            _guiaSelecionarCliente = false;
        }

        private void AbrirSelecaoRepresentada()
        {
            TaskExceptions.TentarExecutar(AbrirSelecaoRepresentadaAsync());
        }

        /// <summary>
        /// The represented company can change only on an order without items that was not sent;
        /// otherwise a toast says so, naming the order or quote.
        /// </summary>
        private async Task AbrirSelecaoRepresentadaAsync()
        {
            await AguardarTarefaDoThrottle();
            if (_pedido.Itens.Count == 0 && _pedido.OnlineNumero == 0)
            {
                var novoIntent = new Intent(this, typeof(ListagemRepresentadas));
                novoIntent.PutExtra("SelecionarRegistro", true);
                novoIntent.PutExtra("FeedbackSelecao", _guiaSelecionarRepresentada);
                _activityResultLauncherSelecionarRepresentada.Launch(novoIntent);
                _guiaSelecionarRepresentada = false;
            }
            else
            {
                var mensagem = "Não é possível alterar a representada de um " + _pedido.DescricaoPedidoOuOrcamento + " com produtos já adicionados.";
                Toast.MakeText(this, mensagem, ToastLength.Long).Show();
            }
        }
        #endregion
        /// <summary>
        /// Tapping an item validates and saves the form first, so the editor reads current data,
        /// and stops if items are not editable. The editor receives the aggregating product id when
        /// the item has one, the quantity of that product already in the order and whether
        /// duplicate items are refused; it returns through the item launcher.
        /// </summary>
        private void ItemPedidoSelecionado(ItemPedido item)
        {
            MatarAnimacao();
            if (ValidarDados())
            {
                SalvarRegistro(registro);
                
                if (!LiberarEdicaoDosItens())
                    return;
                
                var produtoId = item.ProdutoAgregadorId ?? item.ProdutoID;
                var parametros = new ParametrosEdicaoItemPedido(
                    item.ID,
                    produtoId,
                    _representadaPedido.ID,
                    QuantidadeProdutoJaAdicionado(item.Produto),
                    _controller.NaoPermiteDuplicarItensNoPedido(),
                    item.GrupoGrades);

                Pedidos.EdicaoItemPedidoPacote.EdicaoItemPedidoApresentar.Apresentar(
                    this,
                    _activityResultLauncherAlterarItem,
                    parametros,
                    _viewModel.ModeloPedido
                );
            }
        }

        private decimal QuantidadeProdutoJaAdicionado(IProduto produto)
        {
            return new PedidoEntity(_pedido).QuantidadeProdutoJaAdicionado(produto);
        }

        /// <summary>
        /// Validates and saves, hands the order and a dialog to the view-model duplication flow and
        /// marks the order list for a full reload; the completion message arrives through
        /// MensagemDaConclusaoDaDuplicacao, subscribed in OnStart.
        /// </summary>
        private async Task BotaoDuplicarPedidoClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            if (ValidarDados())
            {
                SalvarRegistro(registro);

                var dialog = new DialogView(this);
                _viewModel.ViewModelCore.NotificarBotaoDuplicarPedidoClicado(registro, dialog);

                NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.RecarregarTudo;
            }
        }

        void BotaoProdutosClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoProdutosClicadoAsync());
        }
        /// <summary>
        /// The button is disabled before saving so the catalog cannot be opened twice;
        /// AtualizarCamposPedido enables it again when the catalog returns.
        /// </summary>
        private async Task BotaoProdutosClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            if (!ValidarDados())
            {
                return;
            }

            _botaoProdutos.Enabled = false;
            SalvarRegistro(registro);

            var intentCatalogoProdutos = new Intent(this, typeof(CatalogoProdutos));
            intentCatalogoProdutos.PutExtra("PedidoID", _pedido.ID);
            _activityResultLauncherAlterarItem.Launch(intentCatalogoProdutos);
        }

        private void BotaoDescontosEAcrescimosClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoDescontosEAcrescimosClicadoAsync());
        }
        /// <summary>
        /// Same order as the other actions: pending freight, guide stop, validation, disable, save;
        /// the discounts view then handles the click.
        /// </summary>
        private async Task BotaoDescontosEAcrescimosClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            if (!ValidarDados())
            {
                return;
            }

            _descontosView.BotaoDescontosEAcrescimos.Enabled = false;
            SalvarRegistro(registro);

            await _descontosView.BotaoDescontosEAcrescimosClicado();
        }

        void BotaoEnviarOnlineClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoEnviarOnlineClicadoAsync());
        }
        /// <summary>
        /// After validating and saving, the header is checked with the online-send rules and any
        /// error is shown under a common title. A device whose OS version passed the cut-off date
        /// gets an alert and stops. Orientation is locked and the button disabled until
        /// ResultadoEnviarOnline runs, and earlier stock blocks are cleared so the result starts
        /// from an empty map.
        /// </summary>
        async Task BotaoEnviarOnlineClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            if (!ValidarDados())
                return;

            SalvarRegistro(registro);
            _pedido = registro;

            var resultado = new ValidacaoCabecalhoPedido().ValidarEnviarPedidoOnline(CriarCabecalhoDoPedidoParaValidacao());
            ApresentarErro(resultado, "A operação não pode ser realizada");
            if (!resultado.Valido)
                return;

            var versaoSO = new global::App.Droid.Utils.ServicoVerificacaoVersaoSOAndroid(this);
            if (versaoSO.VerificaSeExtrapolouDataDeCorteDaVersaoEExibeAlerta())
                return;

            this.BloquearOrientacao();
            _botaoEnviarOnline.Enabled = false;
            _produtosBloqueadosPorFaltaDeEstoque.Clear();
            TaskExceptions.TentarExecutar(
                new LoginController(_deviceContext, DevLogGateway.LogarErro)
                    .EnviarPedidoOnline(registro, ResultadoEnviarOnline));
        }

        /// <summary>
        /// Header used by the validations, filled with custom-field values from whichever custom
        /// views exist.
        /// </summary>
        private CabecalhoDoPedidoParaValidacao CriarCabecalhoDoPedidoParaValidacao()
        {
            var cabecalho = new CabecalhoDoPedidoParaValidacao(_pedido);

            _camposCustomView?.AtribuirAoCabecalhoDoPedidoParaValidacao(cabecalho);
            _camposCustomListaMultiplaView?.AtribuirAoCabecalhoDoPedidoParaValidacao(cabecalho);

            return cabecalho;
        }

        private async Task BotaoGerarPdfClicado()
        {
            await AguardarTarefaDoThrottle();
            await _pdfDoPedido.GerarPdfAsync(_pedido);
        }

        /// <summary>
        /// Login, lost-access and blocked-seller statuses go to the login flow; stock blocks and
        /// saldo flex have their own screens; blocked client and credit limit show dialogs; success
        /// opens the read-only screen and finishes; other statuses show the message. Every path
        /// then unlocks orientation, reloads the order, resets the send button's state through
        /// AtualizarCamposPedido and re-checks the guide.
        /// </summary>
        void ResultadoEnviarOnline(ResultadoSincronizacao resultado)
        {
            this.LiberarOrientacao();
            if (resultado.Status == StatusSincronizacao.ErroLogin)
            {
                new NavegarParaTelaDeLoginPresenter(this).SolicitarAtualizacaoDaSenha();
            }
            else if (resultado.Status == StatusSincronizacao.PerdeuAcesso)
            {
                new NavegarParaTelaDeLoginPresenter(this).InformarPerdaDeAcesso();
            }
            else if (resultado.Status == StatusSincronizacao.BloqueioDeVendasSemEstoque)
            {
                ExibirResultadoBloqueioDeVendaSemEstoque((ResultadoEnvioRegistro)resultado);
            }
            else if (resultado.Status == StatusSincronizacao.SaldoFlexInsuficiente)
            {
                new ExibirResultadoSaldoFlexInsuficientePresenter(this, SupportFragmentManager)
                    .Executar(resultado as ResultadoSaldoFlexInsuficiente, _pedido);
            }
            else if (resultado.Status == StatusSincronizacao.ColaboradorBloqueado)
            {
                new NavegarParaTelaDeLoginPresenter(this).InformarColaboradorBloqueado(resultado.Mensagem);
            }
            else if (resultado.Status == StatusSincronizacao.PedidoClienteBloqueado)
            {
                DialogUtil.ExibirDialogComBotaoFechar(this, "Cliente bloqueado", "Não foi possível enviar o pedido pois o cliente está bloqueado.");
            }
            else if (resultado.Status == StatusSincronizacao.LimiteCreditoIndisponivel)
            {
                DialogUtil.ExibirDialogComBotaoFechar(this, "Limite de crédito excedido", resultado.Mensagem);
            }
            else if (resultado.Status == StatusSincronizacao.Sucesso)
            {
                RecarregarObjetoPedido();
                GuiaInicial();

                NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.RecarregarTudo;

                var intent = new Intent(this, typeof(ModoVisualizacaoPedido));
                intent.PutExtra(ChaveParametroRegistroId, _pedido.ID);
                intent.PutExtra(PEDIDO_RECEM_FOI_SINCRONIZADO, true);
                this.StartActivity(intent);
                this.Finish();
            }
            else
            {
                MostrarMensagemErro(resultado.Mensagem);
            }

            RecarregarObjetoPedido();
            AtualizarCamposPedido();
            GuiaInicial();
        }

        /// <summary>
        /// The result JSON's produtos_sem_estoque object maps product id to stock, for example
        /// {"12": 3.0}; a missing key gives an empty map. With entries a dialog explains and the
        /// summary expands showing the quantities; an empty map shows the returned message. Any
        /// exception is logged and a fixed stock message is shown.
        /// </summary>
        private void ExibirResultadoBloqueioDeVendaSemEstoque(ResultadoEnvioRegistro resultado)
        {
            try
            {
                _produtosBloqueadosPorFaltaDeEstoque = resultado.JsonRetorno["produtos_sem_estoque"]?.ToObject<Dictionary<int, float>>() ?? new Dictionary<int, float>();
                if (_produtosBloqueadosPorFaltaDeEstoque.Any())
                {
                    DialogUtil.ExibirDialogComBotaoFechar(this,
                        "Há itens no pedido com estoque insuficiente",
                        "Para enviar este pedido ao sistema online é necessário que as quantidades de todos os itens estejam disponíveis em estoque." +
                        "\n\n" +
                        "Os produtos bloqueados estarão com o valor atual em estoque sendo exibido logo abaixo da quantidade.");

                    _viewModel.ConfigurarExibirResumoItemPedido(true);
                    _resumoItensPedidoFragment?.AtualizarDadosDoPedido(_coordinatorBottomSheet, _botoesPedido, _viewModel.ModeloPedido, _produtosBloqueadosPorFaltaDeEstoque);
                }
                else
                {
                    MostrarMensagemErro(resultado.Mensagem, "Não é possível enviar o pedido para o sistema online");
                }
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException($"Falha ao exibir o resultado do bloqueio de venda sem estoque. Tela: {nameof(EdicaoPedido)}", exception));
                MostrarMensagemErro("Não foi possível enviar o pedido pois há produtos com estoque zero ou negativo.", "Bloqueio de estoque");
            }
        }

        void BotaoGerarPedidoClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoGerarPedidoClicadoAsync());
        }
        async Task BotaoGerarPedidoClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            if (ValidarDados())
            {
                GerarPedido();
            }
        }

        #region Geração de pedido
        /// <summary>
        /// Generates the order locally: clears earlier validation errors, saves, reloads from the
        /// database so GerarPedido works on the stored order, shows success or the error, refreshes
        /// the fields and invalidates the options menu so CreateOptionsMenu can hide the generate
        /// item for a concluded order.
        /// </summary>
        void GerarPedido()
        {
            LimparErrosValidacao();

            SalvarRegistro(registro);
            RecarregarObjetoPedido();

            var resultado = _pedido.GerarPedido(CriarCabecalhoDoPedidoParaValidacao());

            ApresentarSucesso(resultado);
            ApresentarErro(resultado);

            AtualizarCamposPedido();
            InvalidateOptionsMenu();
        }

        void ApresentarSucesso(ResultadoGeracaoPedido resultado)
        {
            if (resultado.Status == StatusGeracaoPedido.Sucesso)
            {
                TaskExceptions.TentarExecutar(_alertView.ExibirMensagem(Resources?.GetString(Resource.String.pedido_gerado_com_sucesso_titulo), resultado.Mensagem, "OK"));
            }
        }

        /// <summary>
        /// A success result returns at once. Otherwise each presenter is tried in turn and the
        /// first that handles the result stops the chain: missing condition or carrier, invalid
        /// custom field, saldo flex; anything else shows the plain message. tituloOpcional only
        /// changes the saldo flex dialog.
        /// </summary>
        void ApresentarErro(ResultadoGeracaoPedido resultado, string tituloOpcional = null)
        {
            if (resultado.Status == StatusGeracaoPedido.Sucesso)
                return;

            if (ApresentarErroDeStatusDaGeracaoDoPedido(resultado))
                return;

            if (ApresentarErroDeCampoCustom(resultado))
                return;

            if (ApresentarErroDeSaldoFlex(resultado, tituloOpcional))
                return;

            MostrarMensagemErro(resultado.Mensagem);
        }

        /// <summary>
        /// The result message holds the missing amount; the current balance is read for company,
        /// represented company and seller and formatted. Every occurrence of the amount in the
        /// final text is wrapped in bold tags, so "50,00" becomes "&lt;b&gt;50,00&lt;/b&gt;".
        /// </summary>
        bool ApresentarErroDeSaldoFlex(ResultadoGeracaoPedido resultado, string tituloOpcional = null)
        {
            if (resultado.Valido)
                return false;

            if (resultado.Status != StatusGeracaoPedido.SemSaldoFlexSuficiente)
                return false;

            var saldoInsuficiente = resultado.Mensagem;
            var saldoFlexAtual = ObterSaldoFlexFormatadoUseCase.Executar(
                ObterSaldoFlexAtualDoColaboradorUseCase.Executar(
                    _pedido.EmpresaID,
                    _pedido.RepresentadaID,
                    _pedido.CriadorID
                ));
            var mensagem = ObterMensagemDeSaldoFlexInsuficienteUseCase.Executar(saldoInsuficiente, saldoFlexAtual);

            global::App.Droid.SaldoFlex.MensagemErroSaldoFlex
                .Make(
                    titulo: string.IsNullOrWhiteSpace(tituloOpcional) ? mensagem.Titulo : tituloOpcional,
                    mensagem: mensagem.Mensagem.Replace(saldoInsuficiente, $"<b>{saldoInsuficiente}</b>")
                )
                .Show(SupportFragmentManager, null);
            return true;
        }

        /// <summary>
        /// A missing condition scrolls to the selector and shows the error on the free-text input,
        /// cleared by the first text change through AoModificarTexto, or on the selector itself. A
        /// missing required carrier marks the carrier selector.
        /// </summary>
        bool ApresentarErroDeStatusDaGeracaoDoPedido(ResultadoGeracaoPedido resultado)
        {
            switch (resultado.Status)
            {
                case StatusGeracaoPedido.SemCondicaoPagamento:
                    MostrarCampoScroll(_selecionadorCondicaoDePagamento);
                    if (_viewModel.ExibirCampoLivreCondicaoDePagamento(registro.RepresentadaID, registro.ClienteID))
                    {
                        _tilCondicaoDePagamentoTextoLivre.Error = resultado.Mensagem;
                        _tilCondicaoDePagamentoTextoLivre.EditText.TextChanged += AoModificarTexto;
                    }
                    else
                        _selecionadorCondicaoDePagamento.ExibirOuEsconderErro(true, resultado.Mensagem);
                    return true;
                case StatusGeracaoPedido.SemTransportadoraObrigatoria:
                    MostrarCampoScroll(_selecionadorTransportadora);
                    _selecionadorTransportadora.ExibirOuEsconderErro(true, resultado.Mensagem);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs once: it clears the error and removes itself, so the next missing-condition error
        /// subscribes it again.
        /// </summary>
        private void AoModificarTexto(object sender, Android.Text.TextChangedEventArgs e)
        {
            _tilCondicaoDePagamentoTextoLivre.Error = null;
            _tilCondicaoDePagamentoTextoLivre.EditText.TextChanged -= AoModificarTexto;
        }

        bool ApresentarErroDeCampoCustom(ResultadoGeracaoPedido resultado)
        {
            if (resultado.EhCampoCustomInvalido)
            {
                MostrarErroValidacaoDeCampoCustom(resultado);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The result carries the failing field and its error; the matching view is marked and
        /// scrolled into view.
        /// </summary>
        void MostrarErroValidacaoDeCampoCustom(ResultadoGeracaoPedido resultado)
        {
            if (!resultado.EhCampoCustomInvalido)
                return;

            var (campo, erroValidacao) = resultado.CampoCustomInvalido.Value;
            var view = ObterCampoCustomView(campo);
            MostrarErroValidacao(view, erroValidacao);
            MostrarCampoScroll(view);
        }

        /// <summary>
        /// Multiple-choice lists are found in the multi-value view and other fields in the
        /// custom-field view; the result is null when the matching view was not built.
        /// </summary>
        View ObterCampoCustomView(CampoCustom campo)
        {
            if (campo.TipoDoCampoEhListaMultipla)
                return _camposCustomListaMultiplaView?.ObterInputView(campo);

            return _camposCustomView?.ObterView(campo);
        }
        #endregion

        void BotaoEnviarEmailClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoEnviarEmailClicadoAsync());
        }
        /// <summary>
        /// Applies the same validation and online-send header rules as sending online, then opens
        /// the e-mail screen for the order; its result arrives in
        /// CallbackOnActivityResultEnviarEmail whatever the result code.
        /// </summary>
        async Task BotaoEnviarEmailClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            if (!ValidarDados())
                return;


            SalvarRegistro(registro);

            var resultado = new ValidacaoCabecalhoPedido().ValidarEnviarPedidoOnline(CriarCabecalhoDoPedidoParaValidacao());
            ApresentarErro(resultado, "A operação não pode ser realizada");
            if (!resultado.Valido)
                return;

            var intentEnvioPedido = new Intent(this, typeof(EnvioPedido));
            intentEnvioPedido.PutExtra("PedidoID", _pedido.ID);
            _activityResultLauncherEnviarEmail.Launch(intentEnvioPedido);
        }

        #region Cancelar Pedido
        private async Task BotaoCancelarPedidoClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            MatarAnimacao();
            TaskExceptions.TentarExecutar(IniciarFluxoDeCancelamentoDePedidoAsync());
        }

        /// <summary>
        /// The saldo flex check comes first. If the view model requires a cancellation reason for
        /// this order, the result screen is opened and a saved reason cancels through
        /// OnActivityResultRegistrarMotivoCancelamento; otherwise a yes/no dialog asks for
        /// confirmation.
        /// </summary>
        private async Task IniciarFluxoDeCancelamentoDePedidoAsync()
        {
            var cancelamentoPermitido = await ValidarCancelamentoDePedidoAsync();
            if (!cancelamentoPermitido)
                return;

            var deveIniciarFluxoDeRegistrarMotivoDoCancelamento = await Task.Run(() => _viewModel.ViewModelCore
                .DeveIniciarFluxoDeRegistrarMotivoDoCancelamento(_pedido.ID));
            if (deveIniciarFluxoDeRegistrarMotivoDoCancelamento)
            {
                NavegarParaResultadoAtendimento(
                    EdicaoResultadoAtendimentoParametros.MakeRegistrarMotivoDoCancelamento(_pedido.ID));
                return;
            }

            SolicitarConfirmarcaoDeCancelamento();
        }

        /// <summary>
        /// Checks on a worker thread whether cancelling keeps the seller's saldo flex valid and
        /// shows the use case's message when it does not.
        /// </summary>
        private async Task<bool> ValidarCancelamentoDePedidoAsync()
        {
            var cancelamentoPermitido = await Task.Run(() => ValidarSaldoFlexDoVendedorParaCancelarPedidoUseCase.Executar(_pedido));
            if (!cancelamentoPermitido)
            {
                var mensagem = ObterMensagemDeSaldoInsuficienteAoCancelarPedidoUseCase.Executar(_pedido);
                MostrarMensagemErro(mensagem);
            }
            return cancelamentoPermitido;
        }

        private void SolicitarConfirmarcaoDeCancelamento()
        {
            var dialog = new CustomDialog(
                this,
                TipoDialog.SimNao,
                _pedidoPresenter.ObterTituloDaConfirmacaoDaAcaoCancelar(_pedido),
                _pedidoPresenter.ObterDescricaoDaConfirmacaoDaAcaoCancelar(_pedido)
            );
            
            dialog.BotaoClicado += botao =>
            {
                if (botao == TipoBotao.Sim)
                {
                    TaskExceptions.TentarExecutar(CancelarPedidoEFinalizarActivityAsync());
                }
            };

            dialog.Show();
        }

        /// <summary>
        /// Cancels on a worker thread, marks the order list for a full reload and finishes with Ok
        /// and this screen's intent.
        /// </summary>
        private async Task CancelarPedidoEFinalizarActivityAsync()
        {
            await Task.Run(() => _pedido.CancelarPedido());

            NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.RecarregarTudo;
            SetResult(Result.Ok, Intent);
            Finish();
        }

        private void NavegarParaResultadoAtendimento(EdicaoResultadoAtendimentoParametros parametros)
        {
            EdicaoResultadoAtendimento.Apresentar(this, parametros, _activityResultLauncherRegistrarMotivoCancelamento.Launch);
        }
        #endregion

        /// <summary>
        /// Observers tied to this activity's lifecycle. The last-used label is found lazily, hidden
        /// for null and otherwise rebuilt; its click handler is removed before being added because
        /// the observer can fire many times. Extra-field maps build one selector per entry. A true
        /// ExibirResumoItemPedido expands the summary's bottom sheet. A condition update refreshes
        /// the selector, resetting it when the condition id is 0 or less, and shows the free-text
        /// input when needed.
        /// </summary>
        void ConfigurarObservers()
        {
            _viewModel.UltimaCondicaoPagamentoCliente.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<CondicaoPagamentoPedidoModel>((cond) =>
            {
                _tvUltimaCondicaoPagamento ??= FindViewById<TextView>(Resource.Id.textViewUltimaCondicaoPagamento);
                if (cond == null)
                {
                    _tvUltimaCondicaoPagamento.ExibirView(false);
                    return;
                }
                var (ultimaUtilizada, condicaoPagamento) = ObterTextoUltimaCondicaoPagamentoUtilizada(cond.Nome);
                _tvUltimaCondicaoPagamento.TextFormatted = ultimaUtilizada;
                _tvUltimaCondicaoPagamento.Append(condicaoPagamento);
                _tvUltimaCondicaoPagamento.ExibirView(true);
                _tvUltimaCondicaoPagamento.Click -= UltimaCondicaoPagamentoClicado;
                _tvUltimaCondicaoPagamento.Click += UltimaCondicaoPagamentoClicado;
            }));

            _viewModel.Seletores.CamposExtrasSeletoresMultiplos.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>>>((camposCustom) =>
            {
                if (camposCustom == null)
                    return;

                foreach (var campoCustom in camposCustom)
                {
                    GerarCamposExtrasComMultiplaSelecao(campoCustom);
                }
            }));

            _viewModel.Seletores.CamposExtrasSeletoresSimples.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<CampoCustom, CampoCustomPedido>>((camposCustom) =>
            {
                if (camposCustom == null)
                    return;

                foreach (var campoCustom in camposCustom)
                {
                    if (campoCustom.Key == null) 
                        return;

                    GerarCamposExtrasSelecaoSimples(campoCustom); 
                }
            }));

            _viewModel.ExibirResumoItemPedido.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<bool>((exibir) =>
            {
                if (exibir)
                {
                    RunOnUiThread(() =>
                    {
                        if (_resumoItensPedidoFragment != null)
                        {
                            _resumoItensPedidoFragment.BottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                        }
                    });
                }
            }));

            _viewModel.CondicaoDePagamentoFoiAtualizada.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<bool>((foiAtualizada) =>
            {
                if (_pedido == null)
                    return;

                _selecionadorCondicaoDePagamento.AtualizarDadosDaClasseDeConfiguracao(_pedido, (_pedido.CondicaoPagamentoID <= 0));

                var exibirCampoLivre = _viewModel.ExibirCampoLivreCondicaoDePagamento(registro.RepresentadaID, registro.ClienteID);

                if (foiAtualizada)
                    _selecionadorCondicaoDePagamento?.ExibirTextoLivreQuandoNecessario(_tilCondicaoDePagamentoTextoLivre, exibirCampoLivre);
            }));
        }

        /// <summary>
        /// Applies child-screen results held in the view model. These observers are registered only
        /// at the end of the first load, and LiveData hands an observer the latest value once it is
        /// active, so a result set earlier is still applied after the views exist. Null, missing or
        /// false values are ignored, and for dictionaries the first key and value are used as
        /// intent and result code.
        /// </summary>
        private void ConfigurarObserversActivityResultLauncher()
        {
            _viewModel.OnActivityResultSelecionarCliente.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<int?>((clienteId) =>
            {
                if (!clienteId.HasValue) 
                    return;
                OnActivityResultSelecionarCliente(clienteId.Value);
            }));

            _viewModel.OnActivityResultSelecionarRepresentada.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<int?>((representadaId) =>
            {
                if (!representadaId.HasValue)
                    return;
                OnActivityResultSelecionarRepresentada(representadaId.Value);
            }));

            _viewModel.OnActivityResultAlterarItem.Observe(this, LiveDataObserverFactory.CreateBooleanObserver((executar) =>
            {
                if (!executar)
                    return;
                OnActivityResultAlterarItem();
            }));

            _viewModel.OnActivityResultEnviarEmail.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<string>((produtosSemEstoque) =>
            {
                if (produtosSemEstoque == null)
                    return;
                OnActivityResultEnviarEmail(produtosSemEstoque);
            }));

            _viewModel.OnActivityResultEnderecoEntrega.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<int?>((enderecoSelecionadoId) =>
            {
                if (!enderecoSelecionadoId.HasValue)
                    return;
                OnActivityResultEnderecoEntrega(enderecoSelecionadoId.Value);
            }));

            _viewModel.OnActivityResultRegistrarMotivoCancelamento.Observe(this, LiveDataObserverFactory.CreateBooleanObserver((executar) =>
            {
                if (!executar)
                    return;
                OnActivityResultRegistrarMotivoCancelamento();
            }));

            _viewModel.OnActivityResultSeletorTransportadora.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorTransportadora(dados.Keys.First(), dados.Values.First());
            }));

            _viewModel.OnActivityResultSeletorCondicaoDePagamento.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorCondicaoDePagamento(dados.Keys.First(), dados.Values.First());
            }));

            _viewModel.OnActivityResultSeletorContato.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorContato(dados.Keys.First(), dados.Values.First());
            }));

            _viewModel.OnActivityResultSeletorTipoDePedido.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorTipoDePedido(dados.Keys.First(), dados.Values.First());
            }));

            _viewModel.OnActivityResultSeletorVendedor.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorVendedor(dados.Keys.First(), dados.Values.First());
            }));

            _viewModel.OnActivityResultSeletorCamposExtras.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<IDictionary<Intent, Result>>((dados) =>
            {
                if (dados == null)
                    return;
                OnActivityResultSeletorCamposExtras(dados.Keys.First(), dados.Values.First());
            }));
        }

        /// <summary>
        /// Finishes each result handler: gets the view model back if missing, rebuilds the model on
        /// a worker task when asked, then on the UI thread refreshes fields and summary and
        /// attaches _layoutDaTela in place of the layout set by SetContentView(BuscarLayout()).
        /// </summary>
        private void FinalizarOnActivityResult(bool deveRecarregarModelo)
        {
            _viewModel ??= Utils.Lifecycle.ViewModelProviderFactoryGetViewModel.ObterViewModel<EdicaoPedidoAndroidViewModel>(this, () =>
            {
                return new EdicaoPedidoAndroidViewModel();
            });
            
            TaskExceptions.TentarExecutar(AppTask.Run(() =>
            {
                if (deveRecarregarModelo)
                {
                    CarregarModeloPedido();
                }
                RunOnUiThread(() =>
                {
                    AtualizarCamposPedido();
                    CriarResumoItensDoPedido(_pedido);
                    SetContentView(_layoutDaTela);
                });
            }));
        }

        #region OnActivityResult

        /// <summary>
        /// Callbacks ignore results other than Ok and pass only the chosen id or data to the view
        /// model; the matching observer does the work.
        /// </summary>
        void CallbackOnActivityResultSelecionarCliente(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;
            var clienteId = intent.GetIntExtra("RegistroSelecionado", 0);
            _viewModel.ExecutarOnActivityResultSelecionarCliente(clienteId);   
        }

        /// <summary>
        /// Assigns the client, refreshes the seller selector, clears the payment condition and asks
        /// the view model for the condition state and last-used condition for the new client and
        /// represented company.
        /// </summary>
        void OnActivityResultSelecionarCliente(int clienteId)
        {
            SetContentView(BuscarLayout());
            AtribuirClienteAoPedido(clienteId);
            _selecionadorVendedor.AtualizarDadosDaClasseDeConfiguracao(_pedido);
            _pedido.CondicaoPagamento = string.Empty;
            _pedido.CondicaoPagamentoID = 0;
            _viewModel.AtualizarCondicaoDePagamento(true, _pedido.RepresentadaID);
            _viewModel.ConfigurarCampoUltimaCondicaoPagamentoUtilizada(_pedido.ClienteID, _pedido.RepresentadaID);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSelecionarRepresentada(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;
            var representadaId = intent.GetIntExtra("RegistroSelecionado", 0);
            _viewModel.ExecutarOnActivityResultSelecionarRepresentada(representadaId);
        }

        /// <summary>
        /// Saldo flex access is recomputed because it depends on the order, and the summary
        /// fragment is dropped so CriarResumoItensDoPedido builds it again with the new access
        /// flag; the model is always rebuilt.
        /// </summary>
        void OnActivityResultSelecionarRepresentada(int representadaId)
        {
            SetContentView(BuscarLayout());
            RepresentadaSelecionada(representadaId);
            _possuiAcessoAoSaldoFlex = _possuiAcessoAoSaldoFlexUseCase.Executar(_pedido);
            _resumoItensPedidoFragment = null;
            _pedido.CondicaoPagamento = string.Empty;
            _pedido.CondicaoPagamentoID = 0;
            _viewModel.AtualizarCondicaoDePagamento(true, _pedido.RepresentadaID);
            _viewModel.ConfigurarCampoUltimaCondicaoPagamentoUtilizada(_pedido.ClienteID, _pedido.RepresentadaID);

            FinalizarOnActivityResult(true);
        }

        /// <summary>
        /// Any return from the catalog or item editor, whatever the result code, leads to a reload.
        /// </summary>
        void CallbackOnActivityResultAlterarItem(Intent intent, Result result)
        {
            _viewModel.ExecutarOnActivityResultAlterarItem();
        }

        /// <summary>
        /// Marks the catalog as already opened so the AbrirCatalogo extra is not acted on again,
        /// reloads the order and, if it has been sent online meanwhile, marks the list for reload,
        /// opens the read-only screen and finishes.
        /// </summary>
        void OnActivityResultAlterarItem()
        {
            SetContentView(BuscarLayout());
            _catalogoJaAbertoAPartirDoFallback = true;
            RecarregarObjetoPedido();
            GuiaInicial();
            if (_pedido.OnlineNumero > 0)
            {
                NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.RecarregarTudo;
                var intent = new Intent(this, typeof(ModoVisualizacaoPedido));
                intent.PutExtra(ChaveParametroRegistroId, _pedido.ID);
                intent.PutExtra(PEDIDO_RECEM_FOI_SINCRONIZADO, true);
                this.StartActivity(intent);
                this.Finish();
            }

            FinalizarOnActivityResult(true);
        }

        /// <summary>
        /// The e-mail screen may return stock blocks as JSON under
        /// RetornoProdutosBloqueadosPorEstoque; a missing intent or extra gives an empty string,
        /// which clears the blocks.
        /// </summary>
        void CallbackOnActivityResultEnviarEmail(Intent intent, Result result)
        {
            var retorno = intent?.GetStringExtra("RetornoProdutosBloqueadosPorEstoque") ?? string.Empty;
            _viewModel.ExecutarOnActivityResultEnviarEmail(retorno);
        }

        /// <summary>
        /// Replaces the stock blocks and then reloads as after an item edit.
        /// </summary>
        void OnActivityResultEnviarEmail(string produtosSemEstoque)
        {
            ConverterRetornoBloqueioEstoqueParaDictionary(produtosSemEstoque);
            OnActivityResultAlterarItem();
        }

        void CallbackOnActivityResultEnderecoEntrega(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            var enderecoSelecionadoId = intent.GetIntExtra("EnderecoSelecionadoId", 0);
            _viewModel.ExecutarOnActivityResultEnderecoEntrega(enderecoSelecionadoId);
        }

        /// <summary>
        /// The client is reloaded first. Id 0 selects the client's own address: the model gets it,
        /// _enderecoDeEntrega copies the client fields with no address id and the igual_do_cliente
        /// text is shown. Any other id is looked up among the client's additional addresses and
        /// shown formatted. The chosen values are then copied into _pedido.
        /// </summary>
        void OnActivityResultEnderecoEntrega(int enderecoSelecionadoId)
        {
            SetContentView(BuscarLayout());

            if (_pedido == null)
                _pedido = ObterPedidoAtual();
            _clientePedido = MobileBD.bd.GetItem<Cliente>(_pedido.ClienteID);

            if (enderecoSelecionadoId == 0)
            {
                var modeloEndereco = Helper.ConverterEnderecoParaModeloEndereco(_clientePedido);
                _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarEnderecoDeEntrega(modeloEndereco);

                _enderecoDeEntrega = new EnderecoDeEntregaStruct()
                {
                    EnderecoEntregaId = null,
                    EnderecoEntregaEndereco = _clientePedido.Rua,
                    EnderecoEntregaCidade = _clientePedido.Cidade,
                    EnderecoEntregaBairro = _clientePedido.Bairro,
                    EnderecoEntregaNumero = _clientePedido.Numero,
                    EnderecoEntregaEstado = _clientePedido.Estado,
                    EnderecoEntregaComplemento = _clientePedido.Complemento,
                    EnderecoEntregaCep = _clientePedido.CEP,
                };
                _textViewEnderecoEntrega.Text = Resources.GetString(Resource.String.igual_do_cliente);
            }
            else
            {
                var enderecoSelecionado = _clientePedido.EnderecosAdicionais.FirstOrDefault(x => x.ID == enderecoSelecionadoId);
                var modeloEndereco = Helper.ConverterEnderecoAdicionalParaModeloEndereco(enderecoSelecionado);
                _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarEnderecoDeEntrega(modeloEndereco);

                _enderecoDeEntrega = new EnderecoDeEntregaStruct()
                {
                    EnderecoEntregaId = enderecoSelecionado.ID,
                    EnderecoEntregaCep = enderecoSelecionado.Cep,
                    EnderecoEntregaCidade = enderecoSelecionado.Cidade,
                    EnderecoEntregaComplemento = enderecoSelecionado.Complemento,
                    EnderecoEntregaEndereco = enderecoSelecionado.Endereco,
                    EnderecoEntregaEstado = enderecoSelecionado.Estado,
                    EnderecoEntregaNumero = enderecoSelecionado.Numero,
                };
                _textViewEnderecoEntrega.Text = _viewModel.ModeloPedido.EnderecoEntrega.EnderecoFormatado;
            }
            _pedido.EnderecoEntregaId = _enderecoDeEntrega.EnderecoEntregaId;
            _pedido.EnderecoEntregaEndereco = _enderecoDeEntrega.EnderecoEntregaEndereco;
            _pedido.EnderecoEntregaCep = _enderecoDeEntrega.EnderecoEntregaCep;
            _pedido.EnderecoEntregaCidade = _enderecoDeEntrega.EnderecoEntregaCidade;
            _pedido.EnderecoEntregaComplemento = _enderecoDeEntrega.EnderecoEntregaComplemento;
            _pedido.EnderecoEntregaEstado = _enderecoDeEntrega.EnderecoEntregaEstado;
            _pedido.EnderecoEntregaNumero = _enderecoDeEntrega.EnderecoEntregaNumero;

            FinalizarOnActivityResult(true);
        }

        void CallbackOnActivityResultRegistrarMotivoCancelamento(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;
            _viewModel.ExecutarOnActivityResultRegistrarMotivoCancelamento();
        }

        /// <summary>
        /// A saved reason leads straight to cancellation, which finishes the screen.
        /// </summary>
        private void OnActivityResultRegistrarMotivoCancelamento()
        {
            SetContentView(BuscarLayout());
            TaskExceptions.TentarExecutar(CancelarPedidoEFinalizarActivityAsync());

            FinalizarOnActivityResult(true);
        }

        void CallbackOnActivityResultSeletorTransportadora(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorTransportadora(intent, result);
        }

        /// <summary>
        /// The selector reads the chosen option from the intent itself.
        /// </summary>
        void OnActivityResultSeletorTransportadora(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());
            _selecionadorTransportadora.OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSeletorCondicaoDePagamento(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorCondicaoDePagamento(intent, result);
        }

        void OnActivityResultSeletorCondicaoDePagamento(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());
            _selecionadorCondicaoDePagamento.OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSeletorContato(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorContato(intent, result);
        }

        void OnActivityResultSeletorContato(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());
            _selecionadorContato.OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSeletorTipoDePedido(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorTipoDePedido(intent, result);
        }

        void OnActivityResultSeletorTipoDePedido(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());
            _selecionadorTipoDeVenda.OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSeletorVendedor(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorVendedor(intent, result);
        }

        void OnActivityResultSeletorVendedor(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());
            _selecionadorVendedor.OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        void CallbackOnActivityResultSeletorCamposExtras(Intent intent, Result result)
        {
            if (result != Result.Ok)
                return;

            _viewModel.ExecutarOnActivityResultSeletorCamposExtras(intent, result);
        }

        /// <summary>
        /// The local registro hides the field and holds the JSON list of chosen options under
        /// ComponenteDeBuscaChave. The first option's IdentificadorDinamico must be a key of
        /// CamposExtrasView, which ConfigurarCampoExtra fills by field name; that view then reads
        /// the result. Empty extras or a null identifier end the handler without refreshing.
        /// </summary>
        void OnActivityResultSeletorCamposExtras(Intent intent, Result result)
        {
            SetContentView(BuscarLayout());

            var registro = intent.GetStringExtra("ComponenteDeBuscaChave");

            if (String.IsNullOrEmpty(registro)) return;

            var optionModels = JsonConvert.DeserializeObject<List<OptionModel>>(registro);
            var identificador = ( optionModels?.FirstOrDefault()?.IdentificadorDinamico );

            if (identificador == null) return;

            CamposExtrasView[identificador].OnActivityResultSeletor(intent, result);

            var deveRecarregarModelo = _viewModel == null;
            FinalizarOnActivityResult(deveRecarregarModelo);
        }

        #endregion

        /// <summary>
        /// Empty text clears the map; otherwise the JSON object replaces it, so {"15": 2.5} maps
        /// product 15 to 2.5.
        /// </summary>
        private void ConverterRetornoBloqueioEstoqueParaDictionary(string produtosSemEstoque)
        {
            if (string.IsNullOrEmpty(produtosSemEstoque))
            {
                _produtosBloqueadosPorFaltaDeEstoque.Clear();
            }
            else
            {
                _produtosBloqueadosPorFaltaDeEstoque = JsonConvert.DeserializeObject<Dictionary<int, float>>(produtosSemEstoque);
            }
        }

        /// <summary>
        /// Invalid ids and clients missing from the database are ignored. A use case checks the
        /// client for company, seller and plan and reports through a presenter; errors show a modal
        /// and stop. The new model must pass the saldo flex and condition checks. Then the order is
        /// rebuilt with the client's data, announced to the view model, shown, made the shared
        /// instance, saved and reloaded from the database.
        /// </summary>
        void AtribuirClienteAoPedido(int clienteId)
        {
            if (clienteId <= 0) return;

            var selectedCliente = MobileBD.bd.GetItem<Cliente>(clienteId);
            if (selectedCliente == null) return;

            var empresaLogada = Sessao.sessao.EmpresaLogada;
            var colaboradorID = Sessao.sessao.ColaboradorId;
            var presenter = new SelecionarClientePresenterShared();

            SelecionarClienteUsecaseFactory
                .Make(
                    contaId: empresaLogada.ID,
                    colaboradorId: colaboradorID,
                    plano: Sessao.sessao.EmpresaLogada.Plano,
                    presenter: presenter
                )
                .Executar(_pedido.ID, selectedCliente.ID, empresaLogada.Plano);

            if (presenter.EncontrouErros())
            {
                MostrarMensagemModal(Resources.GetString(Resource.String.cliente_nao_atribuido), presenter.ObterMensagemDeErro());
                return;
            }

            var modeloCliente = Helper.ConverterClienteParaModeloCliente(selectedCliente);
            var modeloPedido = _viewModel.ModeloPedido.AlterarCliente(modeloCliente);

            var saldoFlexEValido = SaldoFlexECondicaoPagamentoSaoValidos(modeloPedido);
            if (!saldoFlexEValido)
                return;

            var pedidoAtualizado = Helper.ConverterDoModeloParaPedido(modeloPedido, _pedido);
            pedidoAtualizado.DesnormalizarCliente(selectedCliente);

            _clientePedido = selectedCliente;
            _viewModel.ViewModelCore.NotificarIntencaoDeAlterarCliente(pedidoAtualizado);
            _viewModel.ModeloPedido = modeloPedido;
            AtualizarClientePedido(true);
            SincronizarInstanciasDePedidoERegistro(pedidoAtualizado);
            TaskExceptions.TentarExecutar(_descontosView.VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync());
            pedidoAtualizado.SalvarPedidoEItensEmTransacao();
            RecarregarObjetoPedido();
            ForcaAtualizacaoDoLayoutParaQueOMetodoVerificarGuiaInicialSejaExecutadoAposARederizacaoDaTela();
        }

        /// <summary>
        /// Writes the button's width back unchanged.
        /// </summary>
        void ForcaAtualizacaoDoLayoutParaQueOMetodoVerificarGuiaInicialSejaExecutadoAposARederizacaoDaTela()
        {
            _botaoCliente.LayoutParameters.Width = _botaoCliente.LayoutParameters.Width;
        }

        /// <summary>
        /// A use case can refuse the represented company, which shows a modal. AlterarRepresentada
        /// may give the order a new id, and then the screen restarts with it. Otherwise model and
        /// button are updated, the payment condition is cleared and the guide is checked again.
        /// </summary>
        void RepresentadaSelecionada(int id)
        {
            if (id <= 0)
                return;

            var selectedRepresentada = MobileBD.bd.GetItem<Representada>(id);
            if (selectedRepresentada == null) return;

            var empresaLogada = Sessao.sessao.EmpresaLogada;
            var presenter = new SelecionarRepresentadaPresenterShared();

            SelecionarRepresentadaUsecaseFactory
                .Make(
                    contaID: empresaLogada.ID,
                    presenter: presenter
                )
                .Executar(_pedido.ClienteID, selectedRepresentada.ID, empresaLogada.Plano);

            if (presenter.EncontrouErros())
            {
                MostrarMensagemModal(Resources.GetString(Resource.String.cliente_nao_atribuido), presenter.ObterMensagemDeErro());
                return;
            }

            var oldId = _pedido.ID;
            _representadaPedido = selectedRepresentada;
            _pedido.AlterarRepresentada(_representadaPedido);
            if (oldId != _pedido.ID)
            {
                RecarregarEdicaoPedido();
                return;
            }
            else
            {
                AtualizarRepresentadaDoModelo(_representadaPedido);
                AtualizarRepresentadaPedido();
            }

            _pedido.CondicaoPagamento = string.Empty;
            _pedido.CondicaoPagamentoID = 0;
            _selecionadorCondicaoDePagamento.AtualizarDadosDaClasseDeConfiguracao(_pedido, true);

            GuiaInicial();
        }

        /* --- Functions --- */

        void AtualizarClientePedido(bool clienteAlterado)
        {
            // Refreshes everything tied to the client after a change: name lines, contact
            // selector, delivery address text and the titles icon. With no loaded client a
            // placeholder built from the order's stored names is used for the titles check.
            var clientePedido = _clientePedido ?? new Cliente
            {
                RazaoSocial = _pedido.ClienteRazaoSocial,
                NomeFantasia = _pedido.ClienteNomeFantasia
            };

            ExibirDadosDoCliente(_viewModel.ModeloPedido.Cliente.Nome,  _viewModel.ModeloPedido.Cliente.RazaoSocial, _viewModel.ModeloPedido.Cliente.NomeFantasia);
            _selecionadorContato.AtualizarDadosDaClasseDeConfiguracao(_pedido, clienteAlterado);
            ConfigurarEnderecoDeEntrega();
            _textViewEnderecoEntrega.Text = _textoEnderecoEntrega;
            MostrarIconeTitulosUsecaseFactory.Make(this, Sessao.sessao.EmpresaLogada.ID).VerificarTitulosAbertosOuVencidos(clientePedido.ID);
            AtualizarPainelIconeTitulos();
        }

        /// <summary>
        /// The secondary line holds the company name and is hidden when the trade name is blank.
        /// </summary>
        void ExibirDadosDoCliente(string nome, string razaoSocial, string nomeFantasia)
        {
            var nomeCliente = _botaoCliente.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_primario);
            nomeCliente.Text = nome;
            nomeCliente.SetTextColor(this.ObterCor(Resource.Color.cinza_escuro));

            var razaoSocialCliente = _botaoCliente.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_secundario);
            razaoSocialCliente.Text = razaoSocial;
            razaoSocialCliente.Visibility = string.IsNullOrWhiteSpace(nomeFantasia)
                ? ViewStates.Gone
                : ViewStates.Visible;
            razaoSocialCliente.SetTextColor(this.ObterCor(Resource.Color.cinza));
        }

        void ConfigurarClientePedido()
        {
            // Load-time counterpart of AtualizarClientePedido: it only caches texts and colors for
            // ExibirDados and runs the titles check, whose callbacks set the icon flags.
            var clientePedido = _clientePedido ?? new Cliente
            {
                RazaoSocial = _pedido.ClienteRazaoSocial,
                NomeFantasia = _pedido.ClienteNomeFantasia
            };

            _textoNomeCliente = _viewModel.ModeloPedido.Cliente.Nome;
            _textoRazaoSocial = _viewModel.ModeloPedido.Cliente.RazaoSocial;
            _deveMostrarRazaoSocial = !string.IsNullOrWhiteSpace(_viewModel.ModeloPedido.Cliente.NomeFantasia);
            _corNomeCliente = this.ObterCor(Resource.Color.cinza_escuro);
            _corRazaoSocial = this.ObterCor(Resource.Color.cinza);
            _exibirContatoSelecionado = true;
            MostrarIconeTitulosUsecaseFactory.Make(this, Sessao.sessao.EmpresaLogada.ID).VerificarTitulosAbertosOuVencidos(clientePedido.ID);
        }

        /* --- Implementing Interface --- */

        public void MostrarIconeTitulosAbertos()
        {
            // These callbacks only set flags, keeping open and overdue exclusive;
            // AtualizarPainelIconeTitulos turns them into the icon.
            _deveMostrarIconeTituloAberto = true;
            _deveMostrarIconeTituloVencido = false;
        }

        public void MostrarIconeTitulosVencidos()
        {
            _deveMostrarIconeTituloAberto = false;
            _deveMostrarIconeTituloVencido = true;
        }

        public void EsconderIconeTitulos()
        {
            _deveMostrarIconeTituloAberto = false;
            _deveMostrarIconeTituloVencido = false;
        }

        void AtualizarRepresentadaPedido()
        {
            // Shows the represented company, using a placeholder from the order's stored names
            // when none is loaded, and re-checks the discounts button.
            var representadaPedido = _representadaPedido ?? new Representada
            {
                RazaoSocial = _pedido.RepresentadaRazaoSocial,
                NomeFantasia = _pedido.RepresentadaNomeFantasia
            };

            AtualizarDadosDaRepresentada(representadaPedido.ToString(), representadaPedido.RazaoSocial, representadaPedido.NomeFantasia);
            TaskExceptions.TentarExecutar(_descontosView.VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync());
        }

        private void AtualizarDadosDaRepresentada(string nome, string razaoSocial, string nomeFantasia)
        {
            var nomeRepresentada = _botaoRepresentada.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_primario);
            nomeRepresentada.Text = nome;
            nomeRepresentada.SetTextColor(this.ObterCor(Resource.Color.cinza_escuro));

            var razaoSocialRepresentada = _botaoRepresentada.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_secundario);
            razaoSocialRepresentada.Text = razaoSocial;
            razaoSocialRepresentada.Visibility = string.IsNullOrWhiteSpace(nomeFantasia)
                ? ViewStates.Gone
                : ViewStates.Visible;
            razaoSocialRepresentada.SetTextColor(this.ObterCor(Resource.Color.cinza));
        }

        void RecarregarEdicaoPedido()
        {
            // Restarts this screen on the same intent with the current id and finishes with
            // Canceled.
            Intent.PutExtra(ChaveParametroRegistroId, _pedido.ID);
            StartActivity(Intent);
            SetResult(Result.Canceled, Intent);
            Finish();
        }

        void RecarregarObjetoPedido()
        {
            // Loads the order by _pedido.ID, or by _idPedido when _pedido is null, makes it the
            // shared instance, updates the seller field and rebuilds the controller around it.
            var pedidoCarregado = Pedido.BuscarPedidoPorID(_pedido == null ? _idPedido : _pedido.ID);

            registro = pedidoCarregado;
            _pedido = pedidoCarregado;
            _idPedido = registro.ID;
            _campoSelecionarVendedor?.AtualizarInstanciaDoPedido(pedidoCarregado);

            IniciarController();
        }

        void AtualizarCamposPedido()
        {
            if (_pedido == null)
                return;

            // Every listed view that exists, plus extra and custom fields, is enabled and
            // focusable only while items are editable. Generating also needs Status "1"; e-mail
            // needs client and represented company. Status colors are parsed from the order's
            // color strings, and the billing badge is hidden when it should not be shown.
            Title = _pedido.ToString();
            var filhosLiberados = LiberarEdicaoDosItens();

            TaskExceptions.TentarExecutar(_descontosView.VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync());

            var todosEditaveis = new List<View>
            {
                _selecionadorTipoDeVenda,
                _tilCondicaoDePagamentoTextoLivre.EditText,
                _selecionadorCondicaoDePagamento,
                _formaDePagamentoView.AutoCompleteView,
                _dataEmissao,
                _selecionadorContato,
                _selecionadorTransportadora,
                _informacoesAdicionais,
                _botaoSalvar,
                _botaoProdutos,
                _botaoEnviarOnline,
                _selecionadorVendedor,
                _editTextValorFrete
            };
            foreach (var campo in CamposExtrasView.Values)
            {
                campo.Enabled = filhosLiberados;
            }
            _camposCustomView?.AtribuirEdicaoLiberada(filhosLiberados);
            _camposCustomListaMultiplaView?.AtribuirEdicaoLiberada(filhosLiberados);

            foreach (var editavel in todosEditaveis)
            {
                if (editavel != null)
                {
                    editavel.Enabled = filhosLiberados;
                    editavel.Focusable = filhosLiberados;
                    if (editavel is EditText)
                    {
                        editavel.FocusableInTouchMode = filhosLiberados;
                    }
                }
            }

            _botaoGerarPedido.Enabled = filhosLiberados && _pedido.Status == "1";
            _botaoEnviarEmail.Enabled = _clientePedido != null && _representadaPedido != null;

            if (_pedido.OnlineNumero > 0)
                VoltarScrollTopo();

            _textViewStatusDoPedido.Text = _pedido.StatusPedido.texto;
            _textViewStatusDoPedido.SetTextColor(Color.ParseColor(_pedido.StatusPedido.corTexto));
            _textViewStatusDoPedido.Background?.SetTint((int)Color.ParseColor(_pedido.StatusPedido.cor));

            if (!_pedido.StatusFaturamento.DeveSerExibidoAoUsuario)
            {
                _textViewStatusFaturamento.Visibility = ViewStates.Gone;
                return;
            }
            _textViewStatusFaturamento.Text = _pedido.StatusFaturamento.texto;
            _textViewStatusFaturamento.SetTextColor(Color.White);
            _textViewStatusFaturamento.Visibility = ViewStates.Visible;
            _textViewStatusFaturamento.Background?.SetTint((int)Color.ParseColor(_pedido.StatusPedido.cor));
        }

        #region Dynamic Fields
        private EditText GerarCampoTexto(CampoCustom campo)
        {
            // Text fields take the field id as view id and the field name as label, and are
            // limited to 100 characters.
            var campoView = LayoutInflater.Inflate(Resource.Layout.campo_edit_text_default, null) as LinearLayout;
            var view = campoView.FindViewById(Resource.Id.campo_edit_text_editText) as EditText;
            view.Id = campo.ID;
            campoView.FindViewById<TextView>(Resource.Id.campo_edit_text_TextInputLayout).Text = campo.Nome;
            CampoTexto(view,
                new ValidacaoTexto { TamanhoMaximo = 100 });

            FindViewById<LinearLayout>(Resource.Id.camposCustom_container).AddView(campoView);
            return view;
        }

        private void GerarCamposExtrasComMultiplaSelecao(KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> campoCustom)
        {
            // Builds a multiple-choice selector for an extra field with its saved values, then
            // wires it like single-choice ones.
            var (campo, valor) = campoCustom;

            SelecionadorDeItensView view = null;
            if (!CamposExtrasView.ContainsValue(view))
            {
                view = ConstruirViewDinamicaParaSeletor(campo, valor);
            }

            view?.InferirTipoDoSelecionador(SelecionadorDeItensView.SelecionadorTipo.MULTIPLE);
            ConfigurarCampoExtra(view, campo);
        }

        private void GerarCamposExtrasSelecaoSimples(KeyValuePair<CampoCustom, CampoCustomPedido> campoCustom)
        {
            var (campo, valor) = campoCustom;

            SelecionadorDeItensView view = null;
            if (!CamposExtrasView.ContainsValue(view))
            {
                view = ConstruirViewDinamicaParaSeletor(campo, new[] { valor });
            }

            ConfigurarCampoExtra(view, campo);
        }

        private void ConfigurarCampoExtra(SelecionadorDeItensView view, CampoCustom campo)
        {
            // Configured with ConsultarOpcoesCamposExtras and the field's data; each choice or
            // clear is saved by the view model for the order id. The view is stored under the
            // field name, replacing an earlier view with that name.
            view.ConfigurarSeletor(
                typeof(ConsultarOpcoesCamposExtras).AssemblyQualifiedName,
                registro,
                _activityResultLauncherSeletorCamposExtras.Launch,
                _exibirNovosSeletoresCamposExtras);

            view.ConsultarOpcoes.AdicionarDadosDoCampoExtra(campo);

            view.OnItemSelectedListener += (_, args) =>
            {
                _viewModel.Seletores.SalvarValorSelecionadoNoCampoExtra(registro.ID, campo, args);
            };
            view.AoLimparClickListener += (sender, args) =>
            {
                _viewModel.Seletores.SalvarValorSelecionadoNoCampoExtra(registro.ID, campo, new List<OptionModel>());
            };

            CamposExtrasView[campo.Nome] = view;
        }

        private SelecionadorDeItensView ConstruirViewDinamicaParaSeletor(CampoCustom campo, IEnumerable<CampoCustomPedido> valor)
        {
            // Creates the selector in the custom-fields container with the field's id and its name
            // as hint. For a multiple list each saved value is mapped to its option by item id, 0
            // when missing; for a single one the option is loaded only when the saved item id is
            // above 0.
            var container = FindViewById<LinearLayout>(Resource.Id.camposCustom_container);
            var view = new SelecionadorDeItensView(this) { Id = campo.ID };
            view.ConfigurarHint(campo.Nome);
            if (campo.ListaMultipla)
            {
                var selecionados = valor.Select(i => _viewModel.Seletores.BuscarCampoSelecionado(campo.Nome, campo.Itens, i.ItemListaId.GetValueOrDefault())).ToList();
                view.NotificarCarregarDados(selecionados);
            }
            else if (valor != null && valor.FirstOrDefault().ItemListaId > 0)
            {
                view.NotificarCarregarDados(_viewModel.Seletores.BuscarCampoSelecionado(campo.Nome, campo.Itens, valor.FirstOrDefault().ItemListaId.GetValueOrDefault()));
            }
            
            container.AddView(view);
            view.AdicionarIconeNoFim(Resource.Drawable.ic_baseline_keyboard_arrow_right_white_48);
            return view;
        }

        private EditText GerarCampoListaDeValorUnico(CampoCustom campo)
        {
            // Single-choice lists for the older custom views; the row is hidden when the new
            // selectors are on, and the view gets an empty validation list in ValidacoesEditText.
            var campoView = LayoutInflater.Inflate(Resource.Layout.campo_autocomplete_text_default, null) as LinearLayout;
            campoView.ExibirView(!_exibirNovosSeletoresCamposExtras);
            var view = campoView.FindViewById(Resource.Id.campo_edit_text_editText) as AutoCompleteTextView;
            view.Id = campo.ID;
            campoView.FindViewById<TextView>(Resource.Id.campo_edit_text_TextInputLayout).Text = campo.Nome;
            ValidacoesEditText[view] = new List<IValidacaoCampo>();
            FindViewById<LinearLayout>(Resource.Id.camposCustom_container).AddView(campoView);
            return view;
        }

        private EditText GerarCampoData(CampoCustom campo)
        {
            var campoView = LayoutInflater.Inflate(Resource.Layout.campo_edit_text_default, null) as LinearLayout;
            var view = campoView.FindViewById(Resource.Id.campo_edit_text_editText) as EditText;
            view.Id = campo.ID;
            campoView.FindViewById<TextView>(Resource.Id.campo_edit_text_TextInputLayout).Text = campo.Nome;
            CampoData(view, campo.Nome, campo.ID,
                new ValidacaoData());

            FindViewById<LinearLayout>(Resource.Id.camposCustom_container).AddView(campoView);
            return view;
        }

        private EditText GerarCampoHora(CampoCustom campo)
        {
            var campoView = LayoutInflater.Inflate(Resource.Layout.campo_edit_text_default, null) as LinearLayout;
            var view = campoView.FindViewById(Resource.Id.campo_edit_text_editText) as EditText;
            view.Id = campo.ID;
            campoView.FindViewById<TextView>(Resource.Id.campo_edit_text_TextInputLayout).Text = campo.Nome;
            CampoHora(view, campo.Nome, campo.ID,
                new ValidacaoHora());

            FindViewById<LinearLayout>(Resource.Id.camposCustom_container).AddView(campoView);
            return view;
        }

        private EditText GerarCampoNumerico(CampoCustom campo)
        {
            // Numeric fields accept the field's number of decimals and show the name combined with
            // the format in the label.
            var campoView = LayoutInflater.Inflate(Resource.Layout.campo_edit_text_default, null) as LinearLayout;
            var view = campoView.FindViewById(Resource.Id.campo_edit_text_editText) as EditText;
            view.Id = campo.ID;
            view.SetInputTypeToDecimalDigits(campo.CasasDecimais);
            campoView.FindViewById<TextView>(Resource.Id.campo_edit_text_TextInputLayout).Text = CampoCustomEntity.ObterNomeComFormato(campo.Nome, campo.Formato);
            CampoNumerico(view,
                new ValidacaoDecimal());

            FindViewById<LinearLayout>(Resource.Id.camposCustom_container).AddView(campoView);
            return view;
        }
        #endregion

        #region Create Views
        LinearLayout BotaoLabelDuplo(int imgResource, string valorPrimario, Action callback, int bgIconColorId)
        {
            // Two-line button for client and represented company: tinted icon, grey placeholder,
            // hidden secondary line. A tap marks it selected and runs the callback.
            View botao = LayoutInflater.Inflate(Resource.Layout.botao_label_duplo_celula, null);
            var img = botao.FindViewById<ImageView>(Resource.Id.botao_label_duplo_img);
            var valorPrimarioTextView = botao.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_primario);
            var valorSecundarioTextView = botao.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_secundario);

            botao.FindViewById<LinearLayout>(Resource.Id.leftBox).SetBackgroundColor(this.ObterCor(bgIconColorId));
            img.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(this, imgResource));
            img.SetColorFilter(this.ObterCor(Resource.Color.cinza_escuro));

            valorPrimarioTextView.Text = valorPrimario;
            valorPrimarioTextView.SetTextColor(this.ObterCor(Resource.Color.cinza));

            valorSecundarioTextView.Text = string.Empty;
            valorSecundarioTextView.Visibility = ViewStates.Gone;

            botao.Click += (sender, e) =>
            {
                botao.Selected = true;
                callback();
            };

            return botao as LinearLayout;
        }

        LinearLayout AdicionarIconeTitulosBotaoLabelDuplo(LinearLayout botao)
        {
            // Shows the titles block but keeps the icon hidden until AtualizarPainelIconeTitulos
            // sets it.
            botao.FindViewById<LinearLayout>(Resource.Id.bloco_icone_titulos).Visibility = ViewStates.Visible;
            _ivIconeTitulo = botao.FindViewById<AppCompatImageView>(Resource.Id.botao_icone_titulos);
            _ivIconeTitulo.Visibility = ViewStates.Gone;

            return botao;
        }
        #endregion

        protected override bool PermiteExcluir(Pedido registro)
        {
            // Deletion is refused here, and ExcluirRegistro does nothing.
            return false;
        }

        protected override void ExcluirRegistro(Pedido registro)
        {
            // pedido não pode ser excluido
        }

        public override View FindViewById(int id)
        {
            // Lookups through this override search the layout inflated once into _layoutDaTela,
            // not the current content view, so fields can be found and filled before it is
            // attached and while SetContentView(BuscarLayout()) shows another layout.
            if (_layoutDaTela == null)
                _layoutDaTela = LayoutInflater.Inflate(Resource.Layout.layout_tela_edcao_pedido, null);
            return _layoutDaTela.FindViewById(id);
        }

        #region Life Cycle

        protected override void OnPause()
        {
            // Animations stop whenever the screen pauses.
            MatarAnimacao();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            Lifecycle.RemoveObserver(_fragmentDispatcher);
            base.OnDestroy();
        }

        #endregion

        #region Menu
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Keeps the menu; items are inflated only after the first load, since
            // CreateOptionsMenu reads _pedido and the presenter. Before that the load calls
            // CreateOptionsMenu itself.
            _menu = menu;
            if (_telaFoiCarregada)
            {
                CreateOptionsMenu();
            }
            return base.OnCreateOptionsMenu(menu);
        }

        private void CreateOptionsMenu()
        {
            if (_menu == null)
                return;

            // Inflates the actions and adjusts them one by one: generate is hidden for a concluded
            // order, cancel gets red presenter text, duplicate gets presenter text.
            MenuInflater.Inflate(Resource.Menu.acao_view_salvar_cancelar_edicao, _menu);
            for (var i = 0; i < _menu.Size(); i++)
            {
                var menuItem = _menu.GetItem(i);
                if (ItemMenuEhAcaoGerarPedido(menuItem))
                {
                    EsconderMenuAcaoGerarPedidoSeStatusEhConcluido(menuItem);
                    continue;
                }
                if (ItemMenuEhAcaoCancelar(menuItem))
                {
                    AlterarEstiloETextoDoItemMenuAcaoCancelar(menuItem);
                    continue;
                }
                if (ItemMenuEhAcaoDuplicar(menuItem))
                {
                    AlterarTextoDoItemMenuAcaoDuplicar(menuItem);
                    continue;
                }
            }
        }

        private bool ItemMenuEhAcaoGerarPedido(IMenuItem item)
        {
            return item.ItemId == Resource.Id.acao_menu_gerar_pedido;
        }

        private void EsconderMenuAcaoGerarPedidoSeStatusEhConcluido(IMenuItem item)
        {
            if (_pedido.IsConcluido)
                item.SetVisible(false);
        }

        private bool ItemMenuEhAcaoCancelar(IMenuItem item)
        {
            return item.ItemId == Resource.Id.acao_menu_cancelar;
        }

        private void AlterarEstiloETextoDoItemMenuAcaoCancelar(IMenuItem item)
        {
            SpannableString s = new SpannableString(_pedidoPresenter.ObterTextoDoBotaoCancelar(_pedido));
            s.SetSpan(new ForegroundColorSpan(Color.Red), 0, s.Length(), 0);
            item.SetTitle(s);
        }

        private bool ItemMenuEhAcaoDuplicar(IMenuItem item)
        {
            return item.ItemId == Resource.Id.acao_menu_duplicar;
        }

        private void AlterarTextoDoItemMenuAcaoDuplicar(IMenuItem item)
        {
            string texto = _pedidoPresenter.ObterTextoDoBotaoDuplicar(_pedido);
            item.SetTitle(texto);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Menu actions reuse the button handlers and Home acts as back; true is returned for
            // every id, known or not.
            switch (item.ItemId)
            {
                case Resource.Id.acao_menu_salvar:
                    TaskExceptions.TentarExecutar(BotaoSalvarClicadoAsync());
                    break;
                case Resource.Id.acao_menu_gerar_pedido:
                    BotaoGerarPedidoClicado(null, null);
                    break;
                case Resource.Id.acao_menu_enviar_email:
                    BotaoEnviarEmailClicado(null, null);
                    break;
                case Resource.Id.acao_menu_enviar_online:
                    BotaoEnviarOnlineClicado(null, null);
                    break;
                case Resource.Id.acao_menu_duplicar:
                    TaskExceptions.TentarExecutar(BotaoDuplicarPedidoClicadoAsync());
                    break;
                case Resource.Id.acao_menu_cancelar:
                    TaskExceptions.TentarExecutar(BotaoCancelarPedidoClicadoAsync());
                    break;
                case Resource.Id.acao_menu_gerar_pdf:
                    TaskExceptions.TentarExecutar(BotaoGerarPdfClicado());
                    break;                
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
            }
            return true;
        }

        private async Task BotaoSalvarClicadoAsync()
        {
            await AguardarTarefaDoThrottle();
            BotaoSalvarClicado(null, null);
        }
        #endregion

        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Only the PDF request code is handled; if permission was refused the generator shows
            // a message and stops, otherwise the PDF is generated.
            if (requestCode != CodigoPermissoesPdf)
                return;
            if (await _pdfDoPedido.ExibirMensagemSeUsuarioNegouPermissoesAsync(grantResults))
                return;

            await BotaoGerarPdfClicado();
        }

        #region KeyboarEvents
        private void AssinarEventosDoTeclado()
        {
            // The keyboard presenter is created and subscribed once; later calls return at once
            // while it exists.
            if (_tecladoService != null)
                return;

            var rootView = Window.DecorView;
            _tecladoService = new TecladoPresenter(rootView);
            _tecladoService.AoAbrir += AoAbrirTeclado;
            _tecladoService.AoFechar += AoFecharTeclado;
        }

        private void DesassinarEventosDoTeclado()
        {
            if (_tecladoService == null)
                return;
            _tecladoService.AoAbrir -= AoAbrirTeclado;
            _tecladoService.AoFechar -= AoFecharTeclado;
        }

        private void AoAbrirTeclado(object sender, EventArgs args)
        {
            // An open keyboard hides the summary and a closed one shows it, when the order has
            // items.
            _resumoItensPedidoFragment?.EsconderResumoSeExistirItensNoPedido();
        }

        private void AoFecharTeclado(object sender, EventArgs args)
        {
            _resumoItensPedidoFragment?.ExibirResumoSeExistirItensNoPedido();
        }
        #endregion

        private void AoClicarNoSaldoFlex(object sender, EventArgs e)
        {
            // Saldo flex details open only when the order has access to saldo flex.
            if (!_possuiAcessoAoSaldoFlex)
                return;
            TaskExceptions.TentarExecutar(global::App.Droid.SaldoFlex.Usecases.ApresentarDialogDetalhesSaldoFlexUseCase.Executar(this, registro));
        }

        private void AoNavegarParaConfiguracoesDeGps()
        {
            NavegarParaConfiguracoesDeGps.Executar(this);
        }

        private void AoNavegarParaConfiguracoesDePermissaoAoLocal()
        {
            NavegarParaPermissoesDoApp.Executar(this);
        }

        private void AoNavegarParaEdicaoPedido(int pedidoId)
        {
            // ClearTop closes the activities above an existing instance of this screen in the task
            // instead of stacking a new one over them.
            var edicaoPedido = new Intent(this, typeof(EdicaoPedido));
            edicaoPedido.AddFlags(ActivityFlags.ClearTop);
            edicaoPedido.PutExtra(ChaveParametroRegistroId, pedidoId);
            StartActivity(edicaoPedido);
        }

        private void AoExibirMensagemDeConclusaoDaDuplicacao(string mensagem)
        {
            var toast = Toast.MakeText(this, mensagem, ToastLength.Long);
            toast?.Show();
        }

        public void ConfigurarCamposECarregarDados()
        {
            // Loading entry point. On a worker task it loads betas, prepares extra-field
            // selectors, configures fields and loads data; on the UI thread, unless the order went
            // to the read-only screen, it fills views, marks the screen loaded, refreshes fields,
            // summary and menu, attaches the layout, may open the catalog and registers result
            // observers. ConfigurarObservers runs right away, before the task ends.
            _viewModel ??= Utils.Lifecycle.ViewModelProviderFactoryGetViewModel.ObterViewModel<EdicaoPedidoAndroidViewModel>(this, () =>
            {
                return new EdicaoPedidoAndroidViewModel();
            });

            TaskExceptions.TentarExecutar(AppTask.Run(() =>
            {
                CarregarBetas();
                if (_exibirNovosSeletoresCamposExtras)
                {
                    _viewModel.Seletores.ConfigurarCamposExtras(registro);
                }
                ConfigurarCampos();
                CarregarDados(registro);
                RunOnUiThread(() =>
                {
                    if (_navegouParaModoVisualizacaoPedido)
                        return;

                    ExibirDados();
                    _telaFoiCarregada = true;
                    AtualizarCamposPedido();
                    CriarResumoItensDoPedido(_pedido);
                    CreateOptionsMenu();
                    SetContentView(_layoutDaTela);

                    var catalogoAberto = this.Intent?.GetBooleanExtra("AbrirCatalogo", false) ?? false;

                    // After a return from the catalog this returns before opening the catalog
                    // again and before registering result observers.
                    if (_catalogoJaAbertoAPartirDoFallback)
                        return;
                    
                    if (catalogoAberto)
                        BotaoProdutosClicado(this, EventArgs.Empty);
                    
                    ConfigurarObserversActivityResultLauncher();
                });
            }));
            ConfigurarObservers();
        }

        private void ExibirDados()
        {
            // Turns cached values into views: creates the client and represented-company buttons
            // (the client one runs the guide check after its layout), applies texts, loads payment
            // method, seller, condition, contact, carrier and sale type, shows the sale type
            // selector only when the plan allows it and loads custom fields. The older multi-value
            // view is built only when the new selectors are off.
            _botaoCliente = BotaoLabelDuplo(Resource.Drawable.ui_client, "Selecione o cliente", AbrirSelecaoCliente, Android.Resource.Color.Transparent);
            _botaoCliente = AdicionarIconeTitulosBotaoLabelDuplo(_botaoCliente);
            _botaoCliente.AguardarLayout(() => GuiaInicial());

            FindViewById<LinearLayout>(Resource.Id.container_botao_selecionar_cliente).AddView(_botaoCliente);

            if (!string.IsNullOrWhiteSpace(_textoNomeCliente))
            {
                var nomeCliente = _botaoCliente.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_primario);
                nomeCliente.Text = _textoNomeCliente;
                nomeCliente.SetTextColor(_corNomeCliente);

                var razaoSocialCliente = _botaoCliente.FindViewById<TextView>(Resource.Id.botao_label_duplo_valor_secundario);
                razaoSocialCliente.Text = _textoRazaoSocial;
                razaoSocialCliente.Visibility = _deveMostrarRazaoSocial ? ViewStates.Visible : ViewStates.Gone;
                razaoSocialCliente.SetTextColor(_corRazaoSocial);

                AtualizarPainelIconeTitulos();
            }

            _botaoRepresentada = BotaoLabelDuplo(Resource.Drawable.ui_factory, "Selecione a representada", AbrirSelecaoRepresentada, Android.Resource.Color.Transparent);
            FindViewById<LinearLayout>(Resource.Id.container_botao_selecionar_representada).AddView(_botaoRepresentada);
            _botaoRepresentada.Visibility = _deveMostrarBotaoRepresentada ? ViewStates.Visible : ViewStates.Gone;

            if (_deveAtualizarRepresentadaPedido)
            {
                AtualizarRepresentadaPedido();
                _deveAtualizarRepresentadaPedido = false;
            }

            _dataEmissao.Text = _textoDataEmissao;
            _campoSelecionarVendedor?.NotificarCarregarDados(_pedido);
            _formaDePagamentoView.DefinirVisibilidade();
            _formaDePagamentoView.NotificarCarregarDados(_pedido);
            _selecionadorVendedor?.NotificarCarregarDados(ConsultarOpcoesVendedores.ValorInicial(registro));
            ConfigurarEstadoInicialDaCondicaoDePagamento();

            _selecionadorContato.ConfigurarSeletor(typeof(ConsultarOpcoesContato).AssemblyQualifiedName, _pedido, _activityResultLauncherSeletorContato.Launch, true);

            _selecionadorContato?.NotificarCarregarDados(ConsultarOpcoesContato.ValorInicial(registro));
            _selecionadorTransportadora?.NotificarCarregarDados(ConsultarOpcoesTransportadora.ValorInicial(registro));
            _selecionadorTipoDeVenda?.NotificarCarregarDados(ConsultarOpcoesTipoPedido.ValorInicial(registro));

            var podeUsarSeletorTipoPedido = new PermissaoEntity(Sessao.sessao.EmpresaLogada.Plano).TipoPedido;
            _selecionadorTipoDeVenda?.ExibirView(podeUsarSeletorTipoPedido);

            _editTextValorFrete.AfterTextChanged -= AtualizarValorDoFrete();
            _editTextValorFrete.Text = _textoValorFrete;
            _editTextValorFrete.AfterTextChanged += AtualizarValorDoFrete();
            _textViewEnderecoEntrega.Text = _textoEnderecoEntrega;
            _informacoesAdicionais.Text = _textoInformacoesAdicionais;

            _camposCustomView.ExibirCampos();
            _camposCustomView.CarregarDados();
            if (!_exibirNovosSeletoresCamposExtras)
            {
                _camposCustomListaMultiplaView = CamposCustomListaMultiplaView.Make(this, registro, !_exibirNovosSeletoresCamposExtras);
                foreach (var inputView in _camposCustomListaMultiplaView.InputViews)
                {
                    ValidacoesEditText[inputView] = new List<IValidacaoCampo>();
                }
            }
        }

        private void ConfigurarEstadoInicialDaCondicaoDePagamento(OptionModel optionModel = null)
        {
            // With no payment conditions for the represented company (a count below 1) the
            // free-text input gets the option or the stored name; otherwise the selector is
            // cleared and loaded with the option or the order's initial value.
            var quantidadeDeCondicoes = NovoObterCondicoesDePagamentoUsecaseFactory.Make().ExecutarCount(registro.RepresentadaID);
            var tiverCondicoesDeVarejo = quantidadeDeCondicoes < 1;
            
            if (tiverCondicoesDeVarejo)
            {
                _tilCondicaoDePagamentoTextoLivre.EditText.Text = optionModel?.Option ?? registro.CondicaoPagamento;
                return;
            }

            _selecionadorCondicaoDePagamento?.LimparCampo();
            _selecionadorCondicaoDePagamento?.NotificarCarregarDados(optionModel ?? ConsultarOpcoesCondicaoDePagamento.ValorInicial(registro));
        }

        private void AtualizarPainelIconeTitulos()
        {
            // Block and icon show when either flag is set; the icon is tinted light green for open
            // titles and light red for overdue ones.
            var listaDeProdutoIsEnabled = _deveMostrarIconeTituloAberto || _deveMostrarIconeTituloVencido;
            var state = listaDeProdutoIsEnabled ? ViewStates.Visible : ViewStates.Gone;

            _botaoCliente.FindViewById<LinearLayout>(Resource.Id.bloco_icone_titulos).Visibility = state;
            _ivIconeTitulo.Visibility = state;

            if (state == ViewStates.Gone)
                return;

            _ivIconeTitulo.SetColorFilter(_deveMostrarIconeTituloAberto ? this.ObterCor(Resource.Color.verde_mais_claro) : this.ObterCor(Resource.Color.vermelho_claro));
        }
        #region Resumo de itens do pedido
        private void CarregarModeloPedido()
        {
            // Builds the model from the order, its items, saldo flex access and the beta flags, so
            // CarregarBetas and the saldo flex check must run first. The use case is created once
            // per activity for the logged company.
            var politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();

            _iniciarModeloPedidoUseCase ??= IniciarModeloPedidoUseCaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _viewModel.ModeloPedido = _iniciarModeloPedidoUseCase.Executar(
                _pedido,
                _pedido.Itens,
                _possuiAcessoAoSaldoFlex,
                _temAcessoAoRecursoDeConfiguracaoSt,
                politicaDeDescontosGateway,
                _temAcessoAoBetaDeCasasDecimais);
        }
        #endregion
        private void CarregarBetas()
        {
            // Reads beta access on the loading task, before ConfigurarCampos and
            // CarregarModeloPedido use the flags.
            _viewModel.CarregarBetas();
            _exibirNovosSeletoresCamposExtras = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileExibirNovosSeletoresCamposExtras();
            _temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
            _temAcessoAoBetaDeCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();
        }
        private void AtualizarRepresentadaDoModelo(Representada representada)
        {
            var modeloRepresentada = Helper.ConverterRepresentadaParaModeloRepresentada(representada);

            _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarRepresentada(modeloRepresentada);
        }

        private void AlterarVendedorModelo(int vendedorSelecionadoId)
        {
            // Keeps the current model when the seller is unchanged.
            var jaTemAVendedorSelecionado = _viewModel.ModeloPedido.CriadorId == vendedorSelecionadoId;
            if (jaTemAVendedorSelecionado) return;

            _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarVendedor(vendedorSelecionadoId);
        }

        private void AlterarTransportadora(int transportadoraId)
        {
            // Keeps the current model when the carrier is unchanged.
            var jaTemATransportadoraSelecionada = _viewModel.ModeloPedido.TransportadoraId == transportadoraId;
            if (jaTemATransportadoraSelecionada) return;

            _viewModel.ModeloPedido = _viewModel.ModeloPedido.AlterarTransportadora(transportadoraId);
        }

        private async Task AguardarTarefaDoThrottle()
        {
            // Used by every user action: once a freight update has started, it shows a progress
            // dialog and waits for _tcsThrottle, closing the dialog in finally even if the wait
            // fails. A completed source ends the wait at once.
            if (_tcsThrottle != null)
            {
                try
                {
                    _deviceContext.IniciarDialogProgresso(null, "Aguarde");
                    await _tcsThrottle.Task;
                }
                finally
                {
                    await _deviceContext.FecharDialogProgressoAsync();
                }
            }
        }

        private void MostrarItensClicado(object sender, EventArgs e)
        {
            // With the keyboard open it hides the keyboard and leaves expanding the summary to
            // MudouVisibilidade; otherwise the view model expands it at once.
            if (_keyboardListener.ExibirTeclado == true)
            {
                _exibirResumoClicado = true;
                TecladoUtils.SumirTeclado(this, _resumoItensPedidoFragment.View);
            }
            else
            {
                _viewModel.ConfigurarExibirResumoItemPedido(true);
            }
        }

        public void MudouVisibilidade(bool estaVisivel)
        {
            // Expands the summary only when the keyboard closed after a "show items" tap, then
            // resets the flag.
            if (!estaVisivel && _exibirResumoClicado == true)
            {
                _exibirResumoClicado = false;
                _viewModel.ConfigurarExibirResumoItemPedido(true);
            }
        }
    }
}
