/*
 * Shows a saved order read-only: it loads the order by the id in the intent, builds its pricing
 * model, fills the header, payment, carrier, address, status and custom fields, and mounts an
 * items summary when the order has items. OnCreate runs a fixed sequence, because later steps read
 * fields that earlier ones assign: load the data (closing the screen if the order is missing), set
 * up the view model, inflate the layout, look up the views, then populate them. A shared view
 * model holds the order and raises navigation and duplication events; OnStart subscribes to them
 * and OnStop removes them. Buttons and menu items lead to duplication, e-mail, PDF export and the
 * online page, and the PDF permission answer comes back through OnRequestPermissionsResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Droid.AvaliacoesDoApp;
using App.Droid.Extensions;
using App.Droid.Metricas;
using App.Droid.Navegacao;
using App.Droid.Pedidos.ListagemPedidosRefactor;
using App.Droid.Pedidos.ModoVisualizacaoPedidoViews;
using App.Droid.Presenters;
using App.Droid.SaldoFlex.Usecases;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Core.Administrativo;
using Core.Administrativo.RecursosBeta;
using Core.AvaliacoesDoApp;
using Core.Clientes;
using Core.Colaboradores;
using Core.Colaboradores.Equipes;
using Core.Contatos;
using Core.CasasDecimais;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Metricas;
using Core.Pedidos;
using Core.Pedidos.HistoricosDeStatus;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TiposDePedido;
using Core.Representadas;
using Core.FormasDePagamento;
using Core.Transportadoras;
using Core.SaldoFlex.Usecases;
using Google.Android.Material.FloatingActionButton;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Core.PoliticasComerciais;
using Core.Indicadores;
using Core.CondicoesDePagamento;

namespace App.Droid.Pedidos
{
    [Activity(Label = "EdicaoPedido", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class ModoVisualizacaoPedido : AppCompatActivity
    {
        /// <summary>
        /// Request code handed to the PDF helper when it is built in CarregarDados;
        /// OnRequestPermissionsResult ignores every answer whose code differs from this one.
        /// </summary>
        private const int PdfRequestCode = 2;
        /// <summary>
        /// Order on display, read once in CarregarDados; every populating method reads it, so it
        /// must be non-null before the layout is filled.
        /// </summary>
        private Pedido _pedido;
        private LinearLayout _botaoRepresentada;
        private LinearLayout _botaoCliente;
        private TextView _tipoPedidoTextView;
        private TextView _contatoId;
        private TextView _transportadoraId;
        private TextView _informacoesAdicionais;
        private TextView _textViewStatus;
        private TextView _textViewFaturamento;
        private TextView _textViewStatusB2B;
        private TextView _vendedorLabel;
        private TextView _mensagemPedidoOnline;
        private Button _botaoAbrirOnline;
        private Button _botaoEnviarEmail;
        private Button _botaoDuplicarPedido;
        private PedidoPresenter _pedidoPresenter;
        private VisibilidadeRentabilidadePresenter _visibilidadeRentabilidadePresenter;
        private EquipeGatewaySQLite _equipeGateway;
        /// <summary>
        /// Decides in GerarCampoListaDeVendedor whether the seller row shows the creator's name or
        /// is hidden.
        /// </summary>
        private bool _ehResponsavelPorAlgumaEquipe;
        /// <summary>
        /// Set in CarregarDados before the pricing model is built, and computed again in
        /// PopularDados before the items summary receives it.
        /// </summary>
        private bool _possuiAcessoAoSaldoFlex;
        private CoordinatorLayout _coordinatorBottomSheet;
        private ResumoItensPedidoFragment _resumoItensPedidoFragment;
        private RastreamentoView _rastreamentoView;
        private PdfDoPedido _pdfDoPedido;
        /// <summary>
        /// Pricing model of the order, built in CarregarModeloPedido and given to the items summary
        /// fragment both when it is created and on each refresh.
        /// </summary>
        private ModeloPedido _modeloPedido;
        private IIniciarModeloPedidoUseCase _iniciarModeloPedidoUseCase;
        private bool _temAcessoAoRecursoDeConfiguracaoSt;
        private bool _temAcessoAoBetaDeCasasDecimais;
        /// <summary>
        /// Beta flag read in CarregarBetas; AbrirDetalheItemPedido uses it to choose which item
        /// detail screen opens.
        /// </summary>
        private bool _deveAcessarNovoDetalheItemOnline;
        private ModoVisualizacaoPedidoAndroidViewModel ViewModel { get; set; }
        /// <summary>
        /// Marked async but awaits nothing, so every step below runs synchronously on the UI thread
        /// in the order written.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Shows a loading layout while the order and its model load; the real layout replaces
            // it further down.
            SetContentView(Resource.Layout.loadingView);

            MetricasAndroidFactory.Make(this).LogarEvento("abriu_tela_modo_visualizacao_pedido");

            // Must run before the view model is touched, because the early exit below skips all
            // view model and layout setup when no order was found.
            CarregarDados();
            if (_pedido == null)
            {
                Finish();
                return;
            }

            // The factory is given a constructor lambda, which it can use to create the view model
            // when it has none to return for this activity.
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel<ModoVisualizacaoPedidoAndroidViewModel>(this, () => new ModoVisualizacaoPedidoAndroidViewModel());

            // Must come after CarregarDados so the view model receives the loaded order rather
            // than null.
            InicializarViewModel();
            InicializarViewsDasViewModels();

            UtilsAndroid.DesabilitaAutoFillParaEvitarBugDoMotoX4ComAndroid8(this);

            // Views only exist after this call, so the toolbar, field lookup and population steps
            // must follow it.
            SetContentView(Resource.Layout.activity_modo_visualizacao_pedido);

            ConfigurarToolbar();
            // Looks up the views that PopularDados writes into, so it has to run first.
            ConfigurarCampos();
            PopularDados();
            MostrarAvaliador();
        }
        /// <summary>
        /// Handlers are attached here and removed in OnStop, so view model events only reach the
        /// activity while it is started.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var viewModel = ViewModel.ViewModel;
            viewModel.CheckInCheckOutViewModel.NavegarParaConfiguracoesDeGps += AoNavegarParaConfiguracoesDeGps;
            viewModel.CheckInCheckOutViewModel.NavegarParaConfiguracoesDePermissaoAoLocal += AoNavegarParaConfiguracoesDePermissaoAoLocal;
            ViewModel.ViewModel.DuplicarPedidoViewModel.MensagemDaConclusaoDaDuplicacao += AoExibirMensagemDeConclusaoDaDuplicacao;
            viewModel.NavegarParaEdicaoDePedidoDuplicado += AoNavegarParaEdicaoDePedidoDuplicado;
            // A pending duplicate-edit argument held by the view model is acted on as soon as the
            // screen starts again, so a navigation request is not lost while the activity was
            // stopped.
            if (viewModel.ArgumentoEdicaoDePedidoDuplicado != null)
                AoNavegarParaEdicaoDePedidoDuplicado(viewModel.ArgumentoEdicaoDePedidoDuplicado);
        }

        private void MostrarAvaliador()
        {
            // The store-rating prompt is only checked when the opener flagged a freshly
            // synchronised order; its async check runs through TentarExecutar.
            if (Intent.GetBooleanExtra("PedidoRecemFoiSincronizado", false))
                TaskExceptions.TentarExecutar(new AvaliarAplicativoNaLoja(alerta, AvaliadorNativoServiceFactory.Make(this), preferencias).VerificarExibicaoAsync());
        }

        /// <summary>
        /// Mirrors OnStart exactly; removing each handler keeps the view model from holding a
        /// stopped activity through its events.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            var viewModel = ViewModel.ViewModel;
            viewModel.CheckInCheckOutViewModel.NavegarParaConfiguracoesDeGps -= AoNavegarParaConfiguracoesDeGps;
            viewModel.CheckInCheckOutViewModel.NavegarParaConfiguracoesDePermissaoAoLocal -= AoNavegarParaConfiguracoesDePermissaoAoLocal;
            ViewModel.ViewModel.DuplicarPedidoViewModel.MensagemDaConclusaoDaDuplicacao -= AoExibirMensagemDeConclusaoDaDuplicacao;
            viewModel.NavegarParaEdicaoDePedidoDuplicado -= AoNavegarParaEdicaoDePedidoDuplicado;
        }

        /// <summary>
        /// Opens the edit screen for the duplicated order and sets a static flag so the order
        /// listing reloads everything the next time it opens, then tells the view model the
        /// navigation was done.
        /// </summary>
        private void AoNavegarParaEdicaoDePedidoDuplicado(NavegarParaEdicaoDePedidoDuplicadoEventArgs args)
        {
            NavegarParaEdicaoPedidoPresenter.ApresentarPedidoDuplicado(this, args);
            NavegarParaListagemPedidos.AcaoAoAbrirATela = AcaoAoAbrirATela.RecarregarTudo;
            ViewModel.ViewModel.FoiNavegadoParaEdicaoDePedidoDuplicado();
        }

        private void InicializarViewModel()
        {
            ViewModel.ViewModel.PedidoEmVisualizacao = _pedido;
        }

        private void InicializarViewsDasViewModels()
        {
            new CarregandoDialogView(this, ViewModel.CarregandoDialogViewModel);
        }

        private void ConfigurarToolbar()
        {
            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        private void CarregarDados()
        {
            // A missing extra yields id 0, which then goes through the same lookup and null check
            // as any other id.
            int registroId = Intent.GetIntExtra("RegistroID", 0);
            _pedido = Pedido.BuscarPedidoPorID(registroId);

            // A missing order is logged with its id here, and loading stops at this check.
            if (_pedido == null)
            {
                var exception = new NullReferenceException("ModoVisualizacaoPedido - _pedido está nulo - CarregarDados");
                var customProperties = new Dictionary<string, string> { { "RegistroID", registroId.ToString() } };
                DevLogGateway.LogarErro(exception, customProperties);
                return;
            }

            // Overwrites the company id on the loaded order with the company of the current
            // session before anything else reads it.
            _pedido.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
            _pdfDoPedido = PdfDoPedidoFactory.Make(this, PdfRequestCode);
            // Beta flags and Saldo Flex access are read before CarregarModeloPedido because the
            // model is built from them.
            CarregarBetas();
            _possuiAcessoAoSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(_pedido);
            CarregarModeloPedido();
        }

        private void ConfigurarCampos()
        {
            // Each button gets its click handler once here; the menu items reuse the same handlers
            // with null arguments.
            _botaoAbrirOnline = FindViewById<Button>(Resource.Id.botaoAbrirOnline);
            _botaoAbrirOnline.Click += BotaoAbrirOnlineClicado;

            _botaoEnviarEmail = FindViewById<Button>(Resource.Id.botaoEnviarEmail);
            _botaoEnviarEmail.Click += BotaoEnviarEmailClicado;

            _botaoDuplicarPedido = FindViewById<Button>(Resource.Id.botaoDuplicarPedido);
            _botaoDuplicarPedido.Click += BotaoDuplicarPedidoClicado;

            // Builds the client and represented-company rows from a shared template and keeps
            // their roots, so the populating methods can find label1 and label2 inside them.
            _botaoCliente = BotaoLabelDuplo(Resource.Drawable.profile, FindViewById<LinearLayout>(Resource.Id.frameCliente));
            _botaoRepresentada = BotaoLabelDuplo(Resource.Drawable.research, FindViewById<LinearLayout>(Resource.Id.frameRepresentada));
            
            _textViewStatus = FindViewById<TextView>(Resource.Id.textViewStatus);
            _textViewFaturamento = FindViewById<TextView>(Resource.Id.textViewFaturamento);
            _textViewStatusB2B = FindViewById<TextView>(Resource.Id.textViewStatusB2B);
            _tipoPedidoTextView = FindViewById<TextView>(Resource.Id.tipoPedidoTextView);
            _contatoId = FindViewById<TextView>(Resource.Id.contatoId);
            _transportadoraId = FindViewById<TextView>(Resource.Id.transportadoraId);
            _informacoesAdicionais = FindViewById<TextView>(Resource.Id.valorInformacoesAdicionais);
            _mensagemPedidoOnline = FindViewById<TextView>(Resource.Id.mensagemPedidoOnline);
            // Wraps the tracking layout; PopularDados later fills it from the order's tracking
            // data.
            _rastreamentoView = new RastreamentoView(FindViewById<LinearLayout>(Resource.Id.rastreamentoLayout));
        }

        /// <summary>
        /// Fills every section in a fixed order; CriarResumoItensDoPedido runs last and reads the
        /// model built in CarregarDados.
        /// </summary>
        private void PopularDados()
        {
            _pedidoPresenter = new PedidoPresenter();
            // Rentabilidade presenter built with no target view and with both tooltips off; the
            // use case factory on the next line receives it.
            _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(null, mostrarTooltipPedido: false, mostrarTooltipItem: false);
            DeterminarRentabilidadeDoItemUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _visibilidadeRentabilidadePresenter);
            _equipeGateway = EquipeGatewaySQLiteFactory.Make();
            _ehResponsavelPorAlgumaEquipe = _equipeGateway.VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe();
            _possuiAcessoAoSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(_pedido);
            ConfigurarViewStatusDePedido();
            PopularClienteEContato();
            PopularRepresentada();
            // An order with no emission date (DateTime.MinValue) displays today's date instead.
            DateTime dataExibida = _pedido.DataEmissao == DateTime.MinValue ? DateTime.Today : _pedido.DataEmissao;
            FindViewById<TextView>(Resource.Id.campoEmitido).Text = Formatacao.DataSimples(dataExibida);
            PopularTipoPedido();
            PopularCondicaoPagamento();
            PopularFormaDePagamento();
            PopularTransortadora();
            PopularValorDoFrete();
            PopularEnderecoDeEntrega();
            _rastreamentoView.Popular(_pedido.Rastreamento);
            PopularInformacoesAdicionais();
            PopularCamposCustom();
            AtualizarCamposPedido();
            GerarCampoListaDeVendedor();
            CriarResumoItensDoPedido(_pedido);
        }

        /// <summary>
        /// With no items, the items area only loses its margins and no fragment is mounted.
        /// </summary>
        private void CriarResumoItensDoPedido(Pedido pedido)
        {
            if (!pedido.Itens.Any())
            {
                RemoverEspacamentoDaListaDeCampos();
                return;
            }
            _coordinatorBottomSheet = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorBottomSheet);
            // The fragment and its Saldo Flex click subscription are created once, so another call
            // reuses them without stacking a second handler.
            if (_resumoItensPedidoFragment == null)
            {
                _resumoItensPedidoFragment = new ResumoItensPedidoFragment();
                _resumoItensPedidoFragment.Popular(this, AbrirDetalheItemPedido, _coordinatorBottomSheet, _modeloPedido, LayoutInflater, false, _possuiAcessoAoSaldoFlex);
                _resumoItensPedidoFragment.SaldoFlexClicado += AoClicarNoSaldoFlex;
            }

            // Replace swaps any fragment already in the container, and the refresh afterwards
            // pushes the current model into the bottom sheet.
            AdicionarFragmentoDoResumoDeItensATela();
            _resumoItensPedidoFragment.AtualizarDadosDoPedidoFinalizado(_coordinatorBottomSheet, _modeloPedido);
        }

        private void RemoverEspacamentoDaListaDeCampos()
        {
            var scrollProdutos = FindViewById<ScrollView>(Resource.Id.scrollProdutos);
            // Changes the scroll view's existing margin params in place, setting all four margins
            // to zero.
            var layoutParams = ((ViewGroup.MarginLayoutParams) scrollProdutos.LayoutParameters);
            layoutParams.SetMargins(0, 0, 0, 0);
        }

        private void AdicionarFragmentoDoResumoDeItensATela()
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.fragmentListaDeProdutosContainer, _resumoItensPedidoFragment);
            transaction.Commit();
        }

        private void GerarCampoListaDeVendedor()
        {
            _vendedorLabel = FindViewById<TextView>(Resource.Id.vendedor);
            
            // Only team leaders see the seller; the creator is looked up by CriadorID, and if no
            // collaborator is found the row stays as the layout defines it.
            if (_ehResponsavelPorAlgumaEquipe)
            {
                Colaborador colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(_pedido.CriadorID);
                if (colaborador == null)
                    return;
                 var vendedor = colaborador.Nome;
                _vendedorLabel.Text = vendedor;
                return;
            }

            // Everyone else has both the caption and the value of the seller row hidden.
            OcultarCampoVendedor();
        }

        private void OcultarCampoVendedor()
        {
            FindViewById<TextView>(Resource.Id.labelVendedor).Visibility = ViewStates.Gone;
            _vendedorLabel.Visibility = ViewStates.Gone;
        }

        private void PopularCamposCustom()
        {
            var campoCustomView = new CamposCustomView();
            campoCustomView.PopularCamposCustom(_pedido, this);
        }

        private void PopularInformacoesAdicionais()
        {
            // Null, empty or whitespace-only text hides the whole additional-information row;
            // otherwise the text is shown trimmed.
            if (string.IsNullOrWhiteSpace(_pedido.InformacoesAdicionais))
            {
                FindViewById<LinearLayout>(Resource.Id.labelInformacoesAdicionais).Visibility = ViewStates.Gone;
                return;
            }

            _informacoesAdicionais.Text = (_pedido.InformacoesAdicionais ?? string.Empty).Trim();
        }

        private void PopularValorDoFrete()
        {
            // A null freight value hides the freight row; a value of zero is still shown.
            if (!_pedido.ValorFrete.HasValue)
            {
                FindViewById<LinearLayout>(Resource.Id.labelValorDoFrete).Visibility = ViewStates.Gone;
                return;
            }
            FindViewById<TextView>(Resource.Id.valorDoFrete)
                .Text = CamposDoPedido.ValorFrete.ApresentarComMoeda(_pedido.ValorFrete, "0");
        }

        private void PopularEnderecoDeEntrega()
        {
            // Copies the delivery address fields from the order into a struct, whose ToString
            // gives the text to display.
            var enderecoDeEntregaStruct = new EnderecoDeEntregaStruct()
            {
                EnderecoEntregaId = _pedido.EnderecoEntregaId ,
                EnderecoEntregaNumero = _pedido.EnderecoEntregaNumero,
                EnderecoEntregaBairro = _pedido.EnderecoEntregaBairro,
                EnderecoEntregaCidade = _pedido.EnderecoEntregaCidade,
                EnderecoEntregaEndereco = _pedido.EnderecoEntregaEndereco,
                EnderecoEntregaEstado = _pedido.EnderecoEntregaEstado,
                EnderecoEntregaComplemento = _pedido.EnderecoEntregaComplemento,
                EnderecoEntregaCep = _pedido.EnderecoEntregaCep
            };
            var campoTxtEnderecoEntrega = FindViewById<TextView>(Resource.Id.campoTxtEnderecoEntrega);
            // A blank formatted address shows the empty-address string resource instead.
            campoTxtEnderecoEntrega.Text = string.IsNullOrWhiteSpace(enderecoDeEntregaStruct.ToString()) ? GetString(Resource.String.EnderecoVazio) : enderecoDeEntregaStruct.ToString();

        }

        private void PopularTransortadora()
        {
            // The row is hidden both when the order has no carrier (id 0 or below) and when that
            // id matches no stored carrier.
            if (_pedido.TransportadoraID > 0)
            {
                var gatewayTransportadora = TransportadoraGatewaySQLiteFactory.Make();
                // Loads every stored carrier and takes the first with the order's id.
                var transportadora = gatewayTransportadora.Buscar().FirstOrDefault(t => t.ID == _pedido.TransportadoraID);

                if (transportadora != null)
                {
                    _transportadoraId.Text = transportadora.Nome;
                }
                else
                {
                    FindViewById<LinearLayout>(Resource.Id.labelTransportadora).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.labelTransportadora).Visibility = ViewStates.Gone;
            }
        }

        private void PopularFormaDePagamento()
        {
            // Falls through to hiding the row when the id is 0 or below or when no payment method
            // with that id exists.
            if (_pedido.FormaPagamentoID > 0)
            {
                var gatewayFormaPagamento = new FormaDePagamentoGatewaySQLite(Sessao.sessao.EmpresaLogada.ID).ObterPorId(_pedido.FormaPagamentoID);

                if (gatewayFormaPagamento != null)
                {
                    FindViewById<TextView>(Resource.Id.campoFormaPagamento).Text = gatewayFormaPagamento.Nome;
                    return;
                }
            }
            FindViewById<LinearLayout>(Resource.Id.labelFormaPagamento).Visibility = ViewStates.Gone;
        }

        private void PopularCondicaoPagamento()
        {
            // Payment terms are shown as the free text stored on the order; blank text hides the
            // row.
            if (string.IsNullOrWhiteSpace(_pedido.CondicaoPagamento))
            {
                FindViewById<LinearLayout>(Resource.Id.labelCondicaoPagamento).Visibility = ViewStates.Gone;
                return;
            }
            FindViewById<TextView>(Resource.Id.campoCondicaoPagamento).Text = _pedido.CondicaoPagamento;
        }

        private void PopularTipoPedido()
        {
            var emplesa = Sessao.sessao.EmpresaLogada;
            var possuiAcessoAoTipoPedido = new PermissaoEntity(emplesa.Plano).TipoPedido;

            var painelDeExibicaoDoTipoPedido = FindViewById<LinearLayout>(Resource.Id.campoPedidoEditavelLayout);
            // Hidden at the start so it stays hidden unless the plan permits order types and the
            // use case finds a type for this order.
            painelDeExibicaoDoTipoPedido.Visibility = ViewStates.Gone;

            if (!possuiAcessoAoTipoPedido)
                return;

            var tipoPedidoUsecase = ObterTipoPedidoUsecaseFactory.Make();
            Core.Pedidos.TiposDePedido.ITipoPedido tipoPedido = tipoPedidoUsecase.Executar(_pedido);
            if (tipoPedido == null)
                return;

            painelDeExibicaoDoTipoPedido.Visibility = ViewStates.Visible;
            _tipoPedidoTextView.Text = tipoPedido.Nome;
        }


        /// <summary>
        /// Builds and shows a dialog listing the order's status history, loaded by order id into a
        /// vertical RecyclerView.
        /// </summary>
        private void BotaoHistoricoPedidoClicado(object sender, EventArgs e)
        {
            var view = LayoutInflater.Inflate(Resource.Layout.historico_pedido, null);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerviewHistoricoPedido);
            var gatewayHistoricoStatusPedido = new HistoricoStatusPedidoGatewaySQLite();
            var listaHistoricoStatusPedido = gatewayHistoricoStatusPedido.ObterListaHistoricoStatusDoPedido(_pedido.ID);
            recyclerView.SetAdapter(new HistoricoPedidoRecyclerViewAdapter(this, listaHistoricoStatusPedido));
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this)
                .SetView(view)
                .SetTitle("Histórico de status")
                .SetNeutralButton("Fechar", ((o, args) => { }))
                .Create();
            alert.Show();

            // The neutral button can only be fetched after Show; it is then recoloured and
            // stretched to the full dialog width.
            var botaoFechar = alert.GetButton((int)Android.Content.DialogButtonType.Neutral);
            botaoFechar.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.azul_jalvitia));
            var params_ = (LinearLayout.LayoutParams)botaoFechar.LayoutParameters;
            params_.Width = ViewGroup.LayoutParams.MatchParent;
            botaoFechar.LayoutParameters = params_;
        }

        /// <summary>
        /// Renames the duplicate item to the text the presenter gives for this order; this depends
        /// on _pedidoPresenter, which PopularDados creates.
        /// </summary>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_modo_visualizacao_pedido, menu);
            for (int i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (ItemMenuEhAcaoDuplicar(item))
                {
                    AlterarTextoDoItemMenuAcaoDuplicar(item);
                }
            }
            return base.OnCreateOptionsMenu(menu);
        }

        private bool ItemMenuEhAcaoDuplicar(IMenuItem item)
        {
            return item.ItemId == Resource.Id.menu_duplicar_pedido;
        }

        private void AlterarTextoDoItemMenuAcaoDuplicar(IMenuItem item)
        {
            var textoAcao = _pedidoPresenter.ObterTextoDoBotaoDuplicar(_pedido);
            item.SetTitle(textoAcao);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each action calls its handler and still falls through to the base call; PDF
            // generation is wrapped so failures of the async task go through TentarExecutar.
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.menu_duplicar_pedido:
                    BotaoDuplicarPedidoClicado(null, null);
                    break;
                case Resource.Id.menu_enviar_email:
                    BotaoEnviarEmailClicado(null, null);
                    break;

                case Resource.Id.menu_gerarPdf:
                    TaskExceptions.TentarExecutar(BotaoGerarPdfClicado());
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Also called again from OnRequestPermissionsResult once permissions are granted.
        /// </summary>
        private async Task BotaoGerarPdfClicado()
        {
            await _pdfDoPedido.GerarPdfAsync(_pedido);
        }
        private void AbrirDetalheItemPedido(ItemPedido item)
        {
            // With the beta flag on, the item opens in the online detail activity with item and
            // order ids; otherwise DetalheItemOrcamento opens it.
            if (_deveAcessarNovoDetalheItemOnline)
            {
                NavegarParaDetalheItemOnline(item.ID, _pedido.ID);
                return;
            }
            DetalheItemOrcamento.Make(this, item.ID, _pedido.ID);
        }

        private void BotaoDuplicarPedidoClicado(object sender, EventArgs e)
        {
            // The view model decides how duplication proceeds and receives a dialog view bound to
            // this activity for its prompts.
            DialogView dialogView = new DialogView(this);
            ViewModel.ViewModel.NotificarBotaoDuplicarPedidoClicado(dialogView);
        }

        private async void BotaoAbrirOnlineClicado(object sender, EventArgs e)
        {
            // Builds the order's web path from the company slug and the online id; slug "loja"
            // with OnlineID 15 gives "/loja/pedidos/15/", which the use case turns into a full
            // URL.
            var url = await ObterUrlDaAplicacao.ExecutarAsync($"/{Sessao.sessao.EmpresaLogada.Slug}/pedidos/{_pedido.OnlineID}/");
            var intent = UtilsAndroid.CriarAberturaUrl(url);
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        private void BotaoEnviarEmailClicado(object sender, EventArgs e)
        {
            // Opens the e-mail screen, which receives only the local order id under the "PedidoID"
            // extra.
            var intent = new Intent(this, typeof(EnvioPedido));
            intent.PutExtra("PedidoID", _pedido.ID);
            StartActivity(intent);
        }

        /// <summary>
        /// Inflates the two-label template, sets a 22 dp icon with the accent tint, hides the empty
        /// second label, appends the result to the given panel and returns its root as a
        /// LinearLayout.
        /// </summary>
        private LinearLayout BotaoLabelDuplo(int imgResource, ViewGroup painel)
        {
            var layout = LayoutInflater.Inflate(Resource.Layout.template_label_dupla_com_botao_editar, null);

            var img = layout.FindViewById<ImageView>(Resource.Id.img);
            img.LayoutParameters.Height = ObterTamanhoDoIconeDoBotao();

            var label1 = layout.FindViewById<TextView>(Resource.Id.label1);
            var label2 = layout.FindViewById<TextView>(Resource.Id.label2);

            img.SetImageDrawable(ContextCompat.GetDrawable(this, imgResource));
            img.SetColorFilter(ContextObterCor.ObterCor(this, Resource.Color.azul_jalvitia));
            label1.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.cinza_enderecointeracoes));

            label2.Text = string.Empty;
            label2.Visibility = ViewStates.Gone;
            painel.AddView(layout);

            return layout as LinearLayout;
        }
        
        /// <summary>
        /// Shows the Saldo Flex detail dialog for this order; the async use case runs through
        /// TentarExecutar.
        /// </summary>
        private void AoClicarNoSaldoFlex(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(ApresentarDialogDetalhesSaldoFlexUseCase.Executar(this, _pedido));
        }

        private int ObterTamanhoDoIconeDoBotao()
        {
            return UtilsAndroid.ConverterDpParaPixel(this, 22);
        }

        private void PopularClienteEContato()
        {
            var gatewayCliente = MobileBD.bd;
            var cliente = gatewayCliente.GetItem<Cliente>(_pedido.ClienteID);

            if (cliente == null)
            {
                cliente = new Cliente()
                {
                    RazaoSocial = _pedido.ClienteRazaoSocial,
                    NomeFantasia = _pedido.ClienteNomeFantasia
                };
            }

            var label1 = _botaoCliente.FindViewById<TextView>(Resource.Id.label1);
            label1.Text = cliente.ToString();
            label1.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.cinza_enderecointeracoes));

            var label2 = _botaoCliente.FindViewById<TextView>(Resource.Id.label2);
            label2.Text = cliente.RazaoSocial;
            // The second line shows the legal name only when a trade name exists; without one the
            // first line is left as the only text.
            label2.Visibility = string.IsNullOrWhiteSpace(cliente.NomeFantasia) ? ViewStates.Gone : ViewStates.Visible;
            label2.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.cinza_enderecointeracoes));

            if (_pedido.ContatoID > 0)
            {
                // Only a contact that is not deleted and whose id matches ContatoID is shown;
                // ContatoID of 0 or below, or no match, hides the contact row.
                var contato = cliente.Contatos.Where(c => c.Excluido == false).Where(c => c.ID == _pedido.ContatoID).FirstOrDefault();

                if (contato != null)
                {
                    _contatoId.Text = contato.Nome;
                    return;
                }
            }
            FindViewById<LinearLayout>(Resource.Id.labelContato).Visibility = ViewStates.Gone;
        }

        private void PopularRepresentada()
        {
            var gatewayRepresentada = MobileBD.bd;
            // Same fallback as for the client: the names copied onto the order stand in when the
            // represented company is missing locally.
            var representada = gatewayRepresentada.GetItem<Representada>(_pedido.RepresentadaID);
            if (representada == null)
            {
                representada = new Representada()
                {
                    RazaoSocial = _pedido.RepresentadaRazaoSocial,
                    NomeFantasia = _pedido.RepresentadaNomeFantasia
                };
            }

            var label1 = _botaoRepresentada.FindViewById<TextView>(Resource.Id.label1);
            label1.Text = representada.ToString();
            label1.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.cinza_enderecointeracoes));

            var label2 = _botaoRepresentada.FindViewById<TextView>(Resource.Id.label2);
            label2.Text = representada.RazaoSocial;
            label2.Visibility = string.IsNullOrWhiteSpace(representada.NomeFantasia) ? ViewStates.Gone : ViewStates.Visible;
            label2.SetTextColor(ContextObterCor.ObterCor(this, Resource.Color.cinza_enderecointeracoes));
        }

        private void AtualizarCamposPedido()
        {
            ConfigurarTituloDaView();
            // The online number row is visible only for orders that have a positive online number,
            // and in that case the scroll view also returns to the top.
            var numeroOnline = _pedido.OnlineNumero > 0 ? ViewStates.Visible : ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.layoutNumeroOnline).Visibility = numeroOnline;

            if (_pedido.OnlineNumero > 0)
            {
                this.FindViewById<ScrollView>(Resource.Id.scrollProdutos).ScrollTo(0, 0);
            }

            ConfigurarLabelDoStatusDoPedido();

            ConfigurarLabelDoStatusFaturamento();

            // The presenter supplies the lock message for the order, and the B2B status use case
            // writes into its own label through a dedicated presenter.
            _mensagemPedidoOnline.Text = _pedidoPresenter.ObterMensagemDeBloqueio(_pedido);
            ExibicaoDoStatusB2BUsecaseFactory.Make(new ExibicaoDoStatusB2BNoDetalheDoPedidoPresenter(this._textViewStatusB2B)).Executar(_pedido);
        }

        private void ConfigurarLabelDoStatusFaturamento()
        {
            // A billing status with id 0 hides the badge; any other id shows it with the status
            // colour and text.
            if (ExisteStatusDoFaturamento())
            {
                OcultarTextViewDoFaturamento();
                return;
            }

            ExibirTextViewDoFaturamento();

            // Color.ParseColor expects a colour string such as "#RRGGBB" and throws on one it
            // cannot parse.
            var drawable = LabelStatusDrawable.CriarDrawable(Color.ParseColor(_pedido.StatusFaturamento.cor));
            drawable.Bounds.Set(6, 4, 6, 4);
            LabelStatusDrawable.ConfigurarBordaArredondada(drawable, 32);

            // Five spaces on each side widen the rounded badge around the text.
            _textViewFaturamento.Text = "     " + _pedido.StatusFaturamento.texto + "     ";
            _textViewFaturamento.TextSize = 14;
            _textViewFaturamento.Background = drawable;
        }

        private void ExibirTextViewDoFaturamento()
        {
            _textViewFaturamento.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Returns true only when the billing status id is 0, which is the case where the badge is
        /// hidden.
        /// </summary>
        private bool ExisteStatusDoFaturamento()
        {
            return _pedido.StatusFaturamento.id is 0;
        }

        private void OcultarTextViewDoFaturamento()
        {
            _textViewFaturamento.Visibility = ViewStates.Gone;
        }

        private void ConfigurarLabelDoStatusDoPedido()
        {
            // The helper returns true when Status is null or empty; in that case the badge is left
            // as the layout defines it and nothing else here runs.
            if (PedidoTemStatus()) 
                return;

            var drawable = LabelStatusDrawable.CriarDrawable(Color.ParseColor(_pedido.StatusPedido.cor));
            drawable.Bounds.Set(6, 10, 10, 4);
            LabelStatusDrawable.ConfigurarBordaArredondada(drawable, 32);

            _textViewStatus.Text = "     " + _pedido.StatusPedido.texto + "     ";
            _textViewStatus.TextSize = 14;
            _textViewStatus.Background = drawable;
            _textViewStatus.Visibility = ViewStates.Visible;
        }

        private bool PedidoTemStatus()
        {
            // True for a null or empty Status, which is the case where
            // ConfigurarLabelDoStatusDoPedido makes no changes.
            return string.IsNullOrEmpty(_pedido.Status);
        }

        private void ConfigurarTituloDaView()
        {
            // The activity title is the order's order-or-quote description, and the number field
            // shows the order's ToString.
            Title = _pedido.DescricaoPedidoOuOrcamento;

            FindViewById<TextView>(Resource.Id.campoNumero).Text = _pedido.ToString();
        }


        private void ConfigurarViewStatusDePedido()
        {
            var viewStatusPedidoCustom = FindViewById<RelativeLayout>(Resource.Id.viewStatusPedidoCustom);
            // Reads the current custom status entry; without one the custom status view and its
            // divider are hidden.
            var historicoStatus = new HistoricoStatusPedidoGatewaySQLite().ObterHistoricoStatusAtualDoPedido(_pedido.ID);
            if (historicoStatus == null)
            {
                OcultarStatusDoPedido(viewStatusPedidoCustom);
                return;
            }
            ExibirStatusDoPedido(viewStatusPedidoCustom);
            FindViewById<TextView>(Resource.Id.statusCustomTextView).Text = historicoStatus.StatusCustomNome;
            // Tapping the custom status opens the full history dialog; the handler is attached
            // each time this method runs.
            FindViewById<LinearLayout>(Resource.Id.statusCustomLayout).Click += BotaoHistoricoPedidoClicado;
        }

        private static void ExibirStatusDoPedido(RelativeLayout viewStatusPedidoCustom)
        {
            viewStatusPedidoCustom.Visibility = ViewStates.Visible;
        }

        private void OcultarStatusDoPedido(RelativeLayout viewStatusPedidoCustom)
        {
            viewStatusPedidoCustom.Visibility = ViewStates.Gone;
            FindViewById<View>(Resource.Id.viewStatusPedidoCustomDivider).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only answers for PdfRequestCode are handled; if the helper reports that permissions were
        /// denied it has already told the user, otherwise generation is retried.
        /// </summary>
        public async override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode != PdfRequestCode)
                return;

            if(await _pdfDoPedido.ExibirMensagemSeUsuarioNegouPermissoesAsync(grantResults))
                return;

            await BotaoGerarPdfClicado();
        }
        private void AoNavegarParaConfiguracoesDeGps()
        {
            NavegarParaConfiguracoesDeGps.Executar(this);
        }

        private void AoNavegarParaConfiguracoesDePermissaoAoLocal()
        {
            NavegarParaPermissoesDoApp.Executar(this);
        }

        /// <summary>
        /// Shows the duplication result text raised by the duplication view model as a long toast.
        /// </summary>
        private void AoExibirMensagemDeConclusaoDaDuplicacao(string mensagem)
        {
            Toast.MakeText(this, mensagem, ToastLength.Long).Show();
        }

        /// <summary>
        /// Reads the three beta flags once per load; the model build and item navigation later read
        /// the stored values.
        /// </summary>
        private void CarregarBetas()
        {
            _temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
            _temAcessoAoBetaDeCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();
            _deveAcessarNovoDetalheItemOnline = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileNovoDetalheItemOrcamentoAndroid();
        }

        private void CarregarModeloPedido()
        {
            PoliticaDeDescontosGatewaySQLite politicaDeDescontosGatewaySQLite;
            politicaDeDescontosGatewaySQLite = new PoliticaDeDescontosGatewaySQLite();

            // The use case is created once per activity instance and reused for any later model
            // build.
            if (_iniciarModeloPedidoUseCase == null)
            {
                _iniciarModeloPedidoUseCase = IniciarModeloPedidoUseCaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            }
            // The model is built from the order, its items, Saldo Flex access, both beta flags and
            // a new discount policy gateway, so those values must already be set.
            _modeloPedido = _iniciarModeloPedidoUseCase.Executar(
                _pedido, 
                _pedido.Itens, 
                _possuiAcessoAoSaldoFlex, 
                _temAcessoAoRecursoDeConfiguracaoSt,  
                politicaDeDescontosGatewaySQLite, 
                _temAcessoAoBetaDeCasasDecimais);
        }

        private void NavegarParaDetalheItemOnline(int itemPedidoId, int pedidoId)
        {
            // Passes item and order ids under the extras "itemPedidoID" and "pedidoID".
            Intent intent = new Intent(this, typeof(DetalheItemOnline.DetalheItemOnlineActivity));
            intent.PutExtra("itemPedidoID", itemPedidoId);
            intent.PutExtra("pedidoID", pedidoId);
            StartActivity(intent);
        }

        /// <summary>
        /// Field initialisers run before OnCreate, so MostrarAvaliador can use this alert view and
        /// these preferences.
        /// </summary>
        private IAlertView alerta = AlertViewFactory.Make();
        private IPreferencias preferencias = PreferenciasFactory.Make();
    }
}
