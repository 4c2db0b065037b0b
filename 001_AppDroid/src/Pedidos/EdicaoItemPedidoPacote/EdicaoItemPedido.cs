/*
 * Adds or edits one order item on an Android screen. CarregarDados reads the product, the
 * represented company, the order, the price tables and the stock on a background task. It builds a
 * paired order model and item model, then fills and wires the form on the UI thread. Each masked
 * field reports its edits to CampoAlterado, which throttles them and sends them to a handler that
 * replaces _modeloPedido and _modeloItemPedido together before refreshing totals, stock, ST,
 * profitability and policy suggestions. Grade quantities are edited in a separate activity and
 * come back through OnActivityResult. Save, delete, image and suggestion actions first await the
 * pending recalculation held in _tcsThrottle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Core.Administrativo.RecursosBeta;
using Core.CasasDecimais;
using Core.CondicoesDePagamento;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Gateway;
using Core.PoliticasComerciais.Usecases;
using Core.Pedidos;
using Core.Pedidos.EdicaoItemPedido;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.Produtos;
using Core.Produtos.Grades;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.SaldoFlex;
using Core.SaldoFlex.UI;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.UI.Usecases;
using Core.SaldoFlex.Usecases;
using Core.TabelasDePreco;
using Google.Android.Material.TextField;
using Newtonsoft.Json;
using App.Droid.CasasDecimais;
using App.Droid.Extensions;
using App.Droid.Navegacao;
using App.Droid.Politicas;
using App.Droid.Politicas.Sugestoes;
using App.Droid.Pedidos.GradeV3;
using App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados;
using App.Droid.Pedidos.Usecases;
using App.Droid.Presenters;
using App.Droid.Produtos;
using App.Droid.SaldoFlex;
using App.Droid.SaldoFlex.Presenters;
using App.Droid.SaldoFlex.Usecases;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Extensions;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI.Converters;
using Quantidade = Core.Pedidos.Modelo.Quantidade;

namespace App.Droid.Pedidos.EdicaoItemPedidoPacote
{
    /// <summary>
    /// Because orientation, keyboard and screen-size changes are declared here, Android hands these
    /// changes to the running activity instead of recreating it, so the loaded models, watchers and
    /// dynamic discount fields survive them. Any other recreation still goes through
    /// OnSaveInstanceState and OnRestoreInstanceState, and then CarregarDados runs again.
    /// </summary>
    [Activity(Label = "EdicaoItemPedido", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class EdicaoItemPedido : EdicaoActivity<Core.Pedidos.ItemPedido>
    {
        /// <summary>
        /// Created in CarregarModeloItemPedidoDoRegistro through the lifecycle view-model provider.
        /// Each field handler copies its edited value into FallbackModel, and CampoAlteradoAsync
        /// pushes the new model pair into it after every change. The IPI, ST and subtotal labels
        /// shown on screen are read from it.
        /// </summary>
        private EdicaoItemPedidoViewModelAndroid _edicaoItemPedidoViewModel;
        /// <summary>
        /// Policy discount fields, keyed by rule ID plus "_" plus product ID.
        /// CriarCamposDeDescontoDaPolitica adds entries. LimparCamposDeDescontoDaPolitica removes
        /// an entry together with its view when the model no longer has that rule.
        /// </summary>
        private readonly Dictionary<string, DescontoDePoliticaView> _camposDescontoDaPolitica = new();
        /// <summary>
        /// Holds the same keys as _camposDescontoDaPolitica, in on-screen order.
        /// ObterIndiceParaAdicionarOCampo reads it to decide where a new field goes, so every
        /// insert into or removal from the dictionary must be mirrored here.
        /// </summary>
        private readonly List<string> _posicaoDosCamposDescontoDaPolitica = new();
        /// <summary>
        /// Seller discounts followed by seller surcharges, as read from the screen. It is refilled
        /// in place (cleared, then appended) because the same list instance is captured by the
        /// net-price validation lambda and assigned to the view model fallback.
        /// DeterminarRentabilidadeDoItem prefers it over the model's list whenever it is not empty.
        /// </summary>
        private readonly List<decimal> _descontosEAcrescimosDoVendedor = new();
        /// <summary>
        /// Key for the grade quantities, serialized as a JSON dictionary from a grade-IDs string to
        /// a quantity. The same key is used in the intent sent to the grade activities, in their
        /// result, and in this activity's own intent written by OnStop.
        /// </summary>
        private const string DicionarioGradeQuantidade = "DicionarioGradeQuantidade";
        /// <summary>
        /// Bundle key under which the typed seller discount texts are saved when the activity is
        /// recreated.
        /// </summary>
        private const string CamposDescontosDoVendedor = "CamposDescontosDoVendedor";
        /// <summary>
        /// Every model operation returns a new order and a new item as a tuple, and both fields are
        /// reassigned together. _modeloItemPedido must therefore always be the item that belongs to
        /// the current _modeloPedido.
        /// </summary>
        private ModeloPedido _modeloPedido;
        private ModeloItemPedido _modeloItemPedido;
        /// <summary>
        /// Promotions active today for the represented company. ObterRegrasAplicadas computes this
        /// product's applied rules from them, and AdicionarItemAoModelo uses both when converting
        /// the registro's promotion rules into discounts.
        /// </summary>
        private IEnumerable<IPolitica> _promocoesAtivas = Enumerable.Empty<IPolitica>();
        private IEnumerable<IRegra> _regrasAplicadas = Enumerable.Empty<IRegra>();
        private bool _temAcessoAoRecursoDeConfiguracaoSt;
        private Produto _produto;
        private Representada _representada;
        private Core.Pedidos.Pedido _pedido;
        /// <summary>
        /// A clone of the current item, rebuilt on every suggestion search in
        /// ApresentarSugestoesConformePolitica. Internal visibility lets other code in the same
        /// assembly read it.
        /// </summary>
        internal IItemPedido _itemPedido;
        private InformacoesDaUltimaCompra _informacoesDaUltimaCompra;
        /// <summary>
        /// Completed when the UI phase of CarregarDados has finished. After a recreation,
        /// OnActivityResult awaits it so that a GradeV3 result is not applied to a half-built
        /// model. It is replaced by a fresh source after each such wait.
        /// </summary>
        private TaskCompletionSource<bool> _carregouModelo = new();
        private List<ITabelaPreco> _tabelasPreco;
        private List<Grade> _grades;
        private bool _aceitarQuantidadeZero;
        private bool _descontosDinamicos;
        private bool _mostrarGrades;
        private bool _temAcessoAoRecursoDeSaldoFlex;
        private bool _deveEsconderDescontos;
        /// <summary>
        /// Stock total of the product from the stock use case. It is read at load for the initial
        /// colours and re-read on every refresh in ObterDadosAtualizadosDoItem.
        /// </summary>
        private decimal _saldoEstoqueAjustado;
        /// <summary>
        /// Grade group sent by the caller in the intent. CriarModeloItemPedidoVazio uses it instead
        /// of the registro's group when the item is being duplicated.
        /// </summary>
        private string _grupoGradeDoItentDoCatalogo;
        /// <summary>
        /// The watcher attached to each masked EditText. AlterarTextoSemDispararEvento needs it to
        /// write text programmatically without re-entering CampoAlterado. Masking the same field
        /// again replaces the stored watcher.
        /// </summary>
        private Dictionary<EditText, ITextWatcher> _watchersCampos = new();
        /// <summary>
        /// Token source passed by reference to the Throttle extension in CampoAlterado.
        /// </summary>
        private CancellationTokenSource _ctsCampos = new();
        /// <summary>
        /// Seller discount fields in display order. They are created by AdicionarCamposDeDescontos,
        /// and while _descontosDinamicos is set, CampoAlteradoFoiDescontosDoVendedorAsync adds a
        /// new empty field whenever none is left.
        /// </summary>
        private List<EditText> _camposDesconto = new();
        /// <summary>
        /// Promotion discount fields keyed by RegraId. CriarCamposDeDescontoDaPromocaoModelo skips
        /// IDs already present, so each rule gets at most one field.
        /// </summary>
        private Dictionary<int, EditText> _camposDescontoDaPromocao = new();
        private string _mensagemDaGrade;
        private Core.Pedidos.Rentabilidade.DeterminarRentabilidadeDoItemUsecase _determinarRentabilidadeDoItemUsecase;
        private ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase;
        private ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter;
        private IProdutoGateway _produtoGateway;
        private ObterEstoqueTotalDoProdutoUseCase _obterEstoqueTotalDoProdutoUseCase;
        private ValidarBloqueioDeRentabilidadeRuimUsecase _validarBloqueioDeRentabilidadeRuimUsecase;
        private ValidarBloqueioDeRentabilidadeRuimPresenter _validarBloqueioDeRentabilidadeRuimPresenter;
        private IModalValorMinimoPresenter _modalValorMinimoPresenter;
        private ObterSugestoesDePolitica _obterSugestoesDePolitica;
        private AtualizarPoliticasDeDescontoDoPedido _atualizarPoliticasDeDescontoDoPedido;
        private PoliticaDeDescontosGatewaySQLite _politicaDeDescontosGateway;
        private IPromocaoGateway _promocaoGateway;
        private PoliticaSugestoesIconeCatalogo _politicaSugestoesIcone;
        private IPedidoGateway _pedidoGateway;
        private IProdutoTabelaPrecoGateway _produtoTabelaPrecoGateway;
        private ITabelaPrecoGateway _tabelaPrecoGateway;
        private bool _permiteAdicionarAcrescimo;
        private bool _permiteAdicionarDesconto;
        private IConfiguracaoICMSST _configuracaoICMSST;
        /// <summary>
        /// Stays false until the end of the UI phase of CarregarDados. While it is false,
        /// CampoAlterado ignores changes, so text written during setup (which fires the watchers)
        /// starts no recalculation, and OnStop saves nothing.
        /// </summary>
        private bool _carregouDados;
        /// <summary>
        /// Set on any activity result. Once set, DeveNavegarParaGradeSeClicouNaGradeNoCatalogo no
        /// longer reopens the grade editor.
        /// </summary>
        private bool _retornouDaEdicaoDaGrade;
        /// <summary>
        /// Set at the start of each CarregarDados. It tells OnActivityResult to wait on
        /// _carregouModelo before touching the models, and is cleared after that first wait.
        /// </summary>
        private bool _precisouRecriarATela;
        private IAlertView _alertView;
        /// <summary>
        /// When true, suggestions come from the model's SugestaoDeDescontos. When false, they are
        /// computed by _obterSugestoesDePolitica on every recalculation.
        /// </summary>
        internal bool _deveCarregarSugestoesDeDescontosSobDemanda;
        /// <summary>
        /// Guard against re-entry: a second save tap while a save is in progress returns at once.
        /// </summary>
        private bool _estaSalvandoOItem;

        /// <summary>
        /// At most this many GradeV3 items are listed inline. With more, the "ver mais" button
        /// opens the full list.
        /// </summary>
        private const int QuantidadeMaximaDeItensDeGrade = 5;
        /// <summary>
        /// Created once with ??=, so the -= and += pair in AtualizarQuantidadeGradeV3 always refers
        /// to the same delegate and never stacks handlers.
        /// </summary>
        private EventHandler _eventoBotaoVermais;
        /// <summary>
        /// The pending recalculation. CampoAlterado cancels the old source and creates a new one,
        /// and CampoAlteradoAsync resolves it when done. Save, delete, image and suggestion actions
        /// await it so they act on recalculated models. A source cancelled while being awaited ends
        /// that await with TaskCanceledException.
        /// </summary>
        private TaskCompletionSource<object> _tcsThrottle;

        #region Nova arquitetura de edição

        #region Componentes visuais

        private TextView _nomeProduto;

        private TextView _ultimaQuantidade;
        private TextView _ultimoPedido;
        private TextView _saldoFlex;
        private AppCompatImageView _indicadorSaldoFlex;
        private TextView _subTotalItemPedido;
        private TextView _totalPesoBrutoPedido;
        private TextView _quantidadeGrade;

        private Spinner _tabelaPrecoSpinner;

        private TextInputLayout _painelQuantidades;
        private RelativeLayout _painelQuantidadeUnica;
        private LinearLayout _painelBotaoGrade;
        private TextInputLayout _painelCotacao;
        private LinearLayout _painelListaGrades;
        private Button _botaoPainelGradeVerMais;
        private TextInputLayout _painelSt;
        private TextInputLayout _painelIpi;
        private ConstraintLayout _avisoExibirPrecoMedio;
        private LinearLayout _painelDescontos;
        private AcrescimosDoVendedorView _acrescimoDoVendedorView;
        private EditText _precoLiquido;
        private TextInputLayout _painelPrecoMedioPorKilo;
        private EditText _campoPrecoMedioPorKilo;
        private EditText _campoSt;
        private EditText _campoIpi;
        private EditText _infoAdicionais;
        private EditText _cotacao;
        private EditText _quantidadeEditText;
        private Button _btnGrade;
        private Button _btnUltimoPedido;

        private TextView _quantidadeDoProduto;
        private TextView _precoFinalDoProduto;
        private TextView _quantidadeProdutosEstoque;
        private RelativeLayout _botaoAdicionarProduto;
        private RelativeLayout _botaoRemoverProduto;
        private RelativeLayout _painelDaGrade;
        private ProgressBar _progressBarCalculos;
        private List<EditText> _camposGrade;
        private ImageView _iconeRentabilidadeView;
        private ImageView _iconeRentabilidadeNoRodapeView;
        private TextView _descricaoDescontoPromocao;
        private TextView _descricaoDescontoPolitica;
        private LinearLayout _layoutPesoBrutoSaldoFlex;
        private RelativeLayout _rodapeSaldoFlex;
        private ViewGroup _linearLayoutSaldoFlex;
        private RelativeLayout _rodapeAntigo;
        private TextView _unidadeDoProduto;
        private TextView _precoOriginalDoProduto;
        private TextView _mensagemDaGradeTexto;
        private View _painelDaImagem;
        private TextView _contadorImagensDoProduto;
        private View _painelDaPromocao;
        private TextView _percentualDescontoPromocao;
        private TextView _codigoDoProduto;
        private LinearLayout _painelSobreProduto;
        private TextView _sobreProduto;
        private Button _sobreProdutoVerMais;
        private TextView _totalPesoBruto;
        private View _painelTotalPesoBruto;
        private TextView _textoReposicao;
        private RelativeLayout _painelJaAdicionado;
        private TextView _textoJaAdicionadoComQuantidade;
        private LinearLayout _painelDeDescontoPolitica;
        private View _painelInformacoesUltimoPedido;
        private TextView _numeroDoUltimoPedido;
        private LinearLayout _linearLayoutSubtotalSaldoFlex;
        private TextView _tituloDEscontoDoVendedor;
        private ImageView _imagemPrincipalDoProduto;
        private View _layoutDaTela;

        #endregion

        protected override int BuscarLayout()
        {
            return Resource.Layout.activity_edicao_item_pedido;
        }

        /// <summary>
        /// Runs before data loading. The lookups in CarregarLayouts go through the FindViewById
        /// override, which inflates _layoutDaTela on first use, so every view reference exists
        /// before SetContentView shows that layout.
        /// </summary>
        protected override void ConfigurarCampos()
        {
            Title = "Editar Item";
            CarregarLayouts();
            _acrescimoDoVendedorView = new AcrescimosDoVendedorView(this);
        }

        /// <summary>
        /// Works in two phases. A background AppTask reads everything from the intent and the
        /// database; any exception there shows an error dialog, finishes the activity and skips the
        /// UI phase. RunOnUiThread then configures the views in a fixed order. The steps work on
        /// the base class's registro. AdicionarEventos and _carregouDados come last, so values
        /// written during setup do not start recalculations.
        /// </summary>
        protected override void CarregarDados(Core.Pedidos.ItemPedido itemPedido)
        {
            // Tells OnActivityResult that this instance is loading itself, so it must wait on
            // _carregouModelo.
            _precisouRecriarATela = true;

            var representadaControlarEstoque = false;
            var caminhoDaImagemDoProduto = string.Empty;

            TaskExceptions.TentarExecutar(AppTask.Run(async () =>
            {
                try
                {
                    // Item ID from the caller. CarregarModeloItemPedidoDoRegistro uses it only
                    // when registro.ID is 0.
                    var registroId = Intent.GetIntExtra("RegistroID", 0);
                    _grupoGradeDoItentDoCatalogo = Intent.GetStringExtra("GrupoGrade");
                    _temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
                    _deveCarregarSugestoesDeDescontosSobDemanda = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileCarregarSugestoesDeDescontosSobDemanda();
                    _produto = CarregarProdutoDoBanco();
                    // The promotion percentage comes from the intent rather than being computed
                    // here. A malformed value makes decimal.Parse throw, which the catch below
                    // turns into the error dialog.
                    _produto.PercentualDeDescontosDasPromocoes = ObterPercentualDeDescontoDasPromocoesDoIntent();

                    // The gateways and use cases created here are used further down this block
                    // (stock, last purchase, grades, ICMS ST), so this call must stay ahead of
                    // them.
                    CriarUseCases();

                    caminhoDaImagemDoProduto = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(_produto.ID);
                    _representada = ObterRepresentadaDoBanco();
                    // ConfigurarPainelDeDescontos uses the result to hide the seller discount
                    // panel when the item has no seller discounts.
                    _deveEsconderDescontos = VerificarLimiteDeDescontoZeradoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID)
                                                                                          .Executar(_representada.ID, Sessao.sessao.ColaboradorId);
                    // The order read here is used only by the code in between. A few steps below,
                    // _pedido is replaced by a conversion of the order model staged in
                    // EdicaoItemPedidoApresentar.
                    _pedido = ObterPedidoDoBanco();
                    _aceitarQuantidadeZero = ObterConfiguracaoAceitarQuantidadeZeroDoIntent();
                    _mostrarGrades = ObterConfiguracaoMostrarGradesDoIntent();

                    _promocoesAtivas = ObterPromocoesAtivas(_representada.ID);
                    _regrasAplicadas = ObterRegrasAplicadas(_produto);

                    // When the intent carries a serialized item, it replaces registro. Otherwise
                    // registro keeps what the base class loaded.
                    CarregarItemPedidoDoIntent();

                    // Takes the order model staged by the caller and converts it into a Pedido,
                    // passing no existing instance.
                    _modeloPedido = EdicaoItemPedidoApresentar.ModeloPedidoCarregamento;
                    _pedido = Helper.ConverterDoModeloParaPedido(_modeloPedido, (Core.Pedidos.Pedido)null);

                    _temAcessoAoRecursoDeSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make()
                                                                                          .Executar(_pedido.EmpresaID, _pedido.RepresentadaID, _pedido.CriadorID);
                    // The ICMS ST configuration comes from registro's configuration ID and NCM
                    // together with the client's state and fiscal exception. It is computed before
                    // the item model because the model creation reads it.
                    _configuracaoICMSST = ObterConfiguracaoICMSST(_pedido, registro);
                    // Builds _modeloItemPedido and the view model. Everything below that reads the
                    // item model depends on this call.
                    CarregarModeloItemPedidoDoRegistro(registro, _pedido, _produto, registroId);
                    // Copies the model's minimum price into registro only when registro has none,
                    // so an existing value is kept.
                    ConfigurarPrecoMinimoItemPedido(registro);
                    _grades = ObterGradesDoBanco(_representada.ID);
                    _mensagemDaGrade = ObterMensagemDaGrade(_produto);
                    _informacoesDaUltimaCompra = ObterInformacoesDaUltimaCompra();
                    // The spinner adapter is built from this list in the same order, and code
                    // later indexes this list with the spinner's SelectedItemPosition, so the two
                    // must never diverge.
                    _tabelasPreco = ObterItensDaTabelaDePrecoDoBanco();
                    _permiteAdicionarAcrescimo = PermiteAdicionarAcrescimoUsecaseFactory.Make(_modeloPedido.Representada.Id, Sessao.sessao.ColaboradorId, Sessao.sessao.EmpresaLogada.ID).Executar();
                    _permiteAdicionarDesconto = PermiteAdicionarDescontoUseCaseFactory.Make(_modeloPedido.Representada.Id, Sessao.sessao.ColaboradorId, Sessao.sessao.EmpresaLogada.ID).Executar();
                    representadaControlarEstoque = _representada.ControlarEstoque;
                    _saldoEstoqueAjustado = await _obterEstoqueTotalDoProdutoUseCase.ExecutarAsync(_produto);
                }
                catch (Exception exception)
                {
                    // Returning here leaves _carregouDados false and _carregouModelo uncompleted.
                    // The dialog then finishes the activity.
                    ExibirMensagemDeErroAoCarregarDados(exception);
                    return;
                }

                RunOnUiThread(async () =>
                {
                    _acrescimoDoVendedorView.ConfigurarVisibilidadeDoPainel(_permiteAdicionarAcrescimo);
                    AtribuirTabelasDePrecoAoSpinner(_tabelasPreco);
                    AtualizarDadosDoUltimoPedidoNaTela();
                    ConfigurarCamposPainelCotacao();
                    ConfigurarPainelQuantidadesMultiplo();
                    // Fields are masked before their values are written. The watchers do fire on
                    // those writes, but CampoAlterado drops them until _carregouDados is set.
                    ConfigurarCampoQuantidade(_representada, _produto, _aceitarQuantidadeZero);

                    // Seller discount fields exist only when discounts are allowed.
                    // ConfigurarCamposDesconto checks the same flag before indexing
                    // _camposDesconto.
                    if (_permiteAdicionarDesconto)
                    {
                        AdicionarCamposDeDescontos();
                    }

                    AplicarMascaraDecimalAosCampos(_pedido.ID, _modeloPedido.Representada.Id, _descontosEAcrescimosDoVendedor, _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase,
                        _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter, _validarBloqueioDeRentabilidadeRuimUsecase, _validarBloqueioDeRentabilidadeRuimPresenter);

                    // The price per kilo is display-only and is filled from the model on every
                    // refresh.
                    _campoPrecoMedioPorKilo.Enabled = false;

                    ConfigurarVisibilidadeDoBotaoExcluir();
                    ConfigurarCampoST();
                    ConfigurarCampoInformacoesAdicionais();
                    ConfigurarCamposQuantidadeGrade();
                    ConfigurarCamposDoRodape();
                    ConfigurarCamposDescontoDaPromocao();
                    ConfigurarImagemDoProduto(_produto, caminhoDaImagemDoProduto);
                    ConfigurarCamposDoProduto(_produto, _mensagemDaGrade);
                    // The initial colours use the quantity loaded into the model. Later refreshes
                    // recompute them in ObterDadosAtualizadosDoItem.
                    ConfigurarVisibilidadeDoEstoqueECores(representadaControlarEstoque, _saldoEstoqueAjustado, _modeloItemPedido.QuantidadeCalculada);
                    ConfigurarDetalhesDoProduto(_produto);
                    // Selecting the price table before AdicionarEventos attaches ItemSelected
                    // keeps this selection from reaching TabelaDePrecoAlterada.
                    SelecionarTabelaDePreco(_modeloItemPedido.TabelaPrecoId);
                    ConfigurarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);
                    ConfigurarCotacaoMoeda();
                    ConfigurarQuantidade();
                    ConfigurarPainelGrade();
                    ConfigurarAvisoDeEstoque();
                    ConfigurarCamposDesconto();
                    ConfigurarCamposAcrescimo();
                    ConfigurarPrecoLiquido();
                    ConfigurarDeveExibirMensagemPrecoMedio();
                    // Passing true forces the formatted ST rate to be written even when the item
                    // has no ICMS ST configuration.
                    CalcularStDoItemPedido(true);

                    _infoAdicionais.Text = _modeloItemPedido.InformacoesAdicionais;

                    AdicionarEventos();
                    AtualizarQuantidadesDeItensPorGrade();

                    // A new grade item opened from the catalog goes straight to the grade editor.
                    // The discount panel, the weight totals and the first refresh are then skipped
                    // on this pass. _alertView is still created by OnResume.
                    if (DeveNavegarParaGradeSeClicouNaGradeNoCatalogo())
                    {
                        SetContentView(_layoutDaTela);
                        // Unblocks an OnActivityResult that is waiting for this load.
                        _carregouModelo.SetResult(true);

                        _carregouDados = true;

                        return;
                    }

                    ConfigurarPainelDeDescontos();
                    AtualizarTotalPesoBrutoModelo();

                    _alertView = AlertViewFactory.Make();
                    SetContentView(_layoutDaTela);

                    // First full refresh: figures computed in the background, view updates, then
                    // the policy discount fields. Only after it completes are _carregouModelo and
                    // _carregouDados set.
                    await AtualizarDadosDoItem();

                    _carregouModelo.SetResult(true);
                    _carregouDados = true;
                });
            }));
        }

        /// <summary>
        /// Shows the insufficient-stock card only for an order that is not concluded, of a company
        /// that controls stock and has BloquearProdutoSemEstoque equal to true (null counts as
        /// false). GradeV3 checks every item of the grade group against its own stock; other items
        /// check the calculated quantity against the product balance. A concluded order leaves the
        /// card as it is.
        /// </summary>
        private void ConfigurarAvisoDeEstoque()
        {
            if (_pedido.IsConcluido)
            {
                return;
            }

            bool possuiProdutosComEstoqueInsuficiente = false;
            if (_representada.ControlarEstoque && _representada.BloquearProdutoSemEstoque == true)
            {
                if (_produto.UsaGradeV3())
                {
                    possuiProdutosComEstoqueInsuficiente = PossuiProdutosComEstoqueInsuficiente();
                }
                else
                {
                    var quantidadeDoProdutoNaGrade = _modeloItemPedido.QuantidadeCalculada;
                    if (!_produto.SaldoDisponivel(quantidadeDoProdutoNaGrade))
                    {
                        possuiProdutosComEstoqueInsuficiente = true;
                    }
                }
            }

            // The card is looked up on every call. It may be absent from the inflated layout,
            // hence the null check.
            InfoMessageCard avisoEstoqueApos = FindViewById<InfoMessageCard>(Resource.Id.avisoEstoqueApos);
            if (avisoEstoqueApos != null)
            {
                avisoEstoqueApos.Visibility = possuiProdutosComEstoqueInsuficiente.ToViewState();
            }
        }

        /// <summary>
        /// The base class decides the initial visibility. This method hides the delete button
        /// unless the screen was opened from the order's item summary (no serialized item in the
        /// intent).
        /// </summary>
        private void ConfigurarVisibilidadeDoBotaoExcluir()
        {
            if (_botaoExcluir.Visibility == ViewStates.Visible && !AbriuEditarItemPedidoAPartirDoResumoDeItens())
            {
                _botaoExcluir.Visibility = ViewStates.Gone;
            }
        }

        private void ConfigurarDeveExibirMensagemPrecoMedio()
        {
            // The view model decides whether the average-price notice is shown.
            _avisoExibirPrecoMedio.Visibility = _edicaoItemPedidoViewModel.DeveExibirMensagemDePrecoMedio ? ViewStates.Visible : ViewStates.Gone;
        }

        private List<Grade> ObterGradesDoBanco(int representadaId)
        {
            var gradeGateway = GradeGatewayFactory.Make();
            return gradeGateway.ObterGrades(representadaId);
        }

        /// <summary>
        /// Logs the exception when one is given, then shows a blocking error dialog on the UI
        /// thread and finishes the activity after the user confirms.
        /// </summary>
        private void ExibirMensagemDeErroAoCarregarDados(Exception excecao)
        {
            if (excecao != null)
            {
                DevLogGateway.LogarErro(excecao, new Dictionary<string, string>
                {
                    { "Metodo", nameof(CarregarDados) },
                    { "Executando", "AppTask.Run" }
                });
            }

            RunOnUiThread(async () =>
            {
                await _alertView.ExibirMensagem("Ocorreu um erro", "Não foi possível carregar as informações do produto. Favor, tente novamente.", "OK", null, null);
                Finish();
            });
        }

        /// <summary>
        /// Presenters are created before the factories that receive them, and the product gateway
        /// before the stock use case, because each takes the earlier object. Every factory is
        /// scoped to the logged-in company. The promotion gateway is fixed to today's date.
        /// </summary>
        private void CriarUseCases()
        {
            _politicaSugestoesIcone = PoliticaSugestoesIconeCatalogo.MakeFromEdicaoItemPedido(this);
            _atualizarPoliticasDeDescontoDoPedido = AtualizarPoliticasDeDescontoDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();
            _obterSugestoesDePolitica = ObterSugestoesDePoliticaFactory.Make(_politicaDeDescontosGateway);
            _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter = new ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter();
            _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase = ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter);
            _produtoGateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _obterEstoqueTotalDoProdutoUseCase = ObterEstoqueTotalDoProdutoUseCaseFactory.Make(_produtoGateway);
            _validarBloqueioDeRentabilidadeRuimPresenter = new ValidarBloqueioDeRentabilidadeRuimPresenter(this);
            _validarBloqueioDeRentabilidadeRuimUsecase = ValidarBloqueioDeRentabilidadeRuimUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarBloqueioDeRentabilidadeRuimPresenter);
            _modalValorMinimoPresenter = new ModalValorMinimoPresenter(this);
            _pedidoGateway = PedidoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _produtoTabelaPrecoGateway = ProdutoTabelaPrecoGatewaySQLiteFactory.Make();
            _tabelaPrecoGateway = TabelaPrecoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _promocaoGateway = new PromocaoGatewaySQLite(DateTime.Today);
        }

        private void ConfigurarPrecoLiquido()
        {
            // The net-price field shows the order model's formatted average net price for the
            // item.
            _precoLiquido.Text = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
        }

        /// <summary>
        /// Hides the seller discount title and panel only when the item has no seller discounts and
        /// _deveEsconderDescontos is set. An item that already carries a seller discount always
        /// keeps the panel visible.
        /// </summary>
        private void ConfigurarPainelDeDescontos()
        {
            if (_modeloItemPedido.ApenasDescontosDoVendedor.Any())
            {
                return;
            }

            if (!_deveEsconderDescontos)
            {
                return;
            }

            TextView idPainelDeDescontoVendedor = _tituloDEscontoDoVendedor;

            if (idPainelDeDescontoVendedor != null)
            {
                idPainelDeDescontoVendedor.Visibility = ViewStates.Gone;
            }

            _painelDescontos.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// True only for a new item whose quantity uses GradeV2 or GradeV3, when the intent asks
        /// for grades and no activity result has come back yet. It then opens the grade editor at
        /// once. OnStop writes MostrarGrades=false into the intent, so reloading from that intent
        /// does not jump again.
        /// </summary>
        private bool DeveNavegarParaGradeSeClicouNaGradeNoCatalogo()
        {
            if (ItemUsaGrade() && EstaCadastrandoNovoItem() && _mostrarGrades && !_retornouDaEdicaoDaGrade)
            {
                DefinirGradeClicado(null, null);
                return true;
            }

            return false;
        }

        private bool ItemUsaGrade()
        {
            // GradeV2 and GradeV3 count as using a grade. Any other version is a plain quantity.
            switch (_modeloItemPedido.Quantidade.VersaoGrade)
            {
                case VersaoGrade.GradeV2:
                    return true;
                case VersaoGrade.GradeV3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes each seller discount into the field at the same index. This relies on
        /// AdicionarCamposDeDescontos having created descontos.Count + 2 fields under the same
        /// permission, so index i always exists.
        /// </summary>
        private void ConfigurarCamposDesconto()
        {
            if (!_permiteAdicionarDesconto)
            {
                return;
            }

            var descontos = _modeloItemPedido.ApenasDescontosDoVendedor.ToList();

            for (var i = 0; i < descontos.Count; i++)
            {
                _camposDesconto[i].Text = CamposDoItemDoPedido.DescontoDoVendedor.Apresentar(descontos[i]);
            }
        }

        private void ConfigurarCamposAcrescimo()
        {
            // Surcharge fields are created by the surcharge view from the model's seller
            // surcharges, and only when surcharges are allowed.
            if (_permiteAdicionarAcrescimo)
            {
                var acrescimos = _modeloItemPedido.ApenasAcrescimosDoVendedor.ToList();
                _acrescimoDoVendedorView.AdicionarCamposDeAcrescimo(acrescimos);
            }
        }

        /// <summary>
        /// Grade items swap the quantity input for the grade button and panel. The -= before +=
        /// keeps a single subscription if this runs more than once.
        /// </summary>
        private void ConfigurarPainelGrade()
        {
            if (_modeloItemPedido.UsaGrade)
            {
                _painelBotaoGrade.Visibility = ViewStates.Visible;
                _painelQuantidades.Visibility = ViewStates.Gone;

                _painelDaGrade.Visibility = ViewStates.Visible;

                _painelDaGrade.Click -= DefinirGradeClicado;
                _painelDaGrade.Click += DefinirGradeClicado;
                _btnGrade.Click -= DefinirGradeClicado;
                _btnGrade.Click += DefinirGradeClicado;
            }
        }

        private void ConfigurarQuantidade()
        {
            var quantidadeFormatada = _modeloItemPedido.QuantidadeFormatada;

            // The same formatted quantity fills the edit field and the grade summary. For example,
            // "12" with unit "UN" shows "12 UN" in the summary.
            _quantidadeEditText.Text = ApresentarQuantidadeDoItem.ParaCampoDeEdicao(quantidadeFormatada);
            _quantidadeGrade.Text = quantidadeFormatada + " " + _produto.Unidade;
        }

        private void ConfigurarCotacaoMoeda()
        {
            _cotacao.Text = _modeloItemPedido.CotacaoMoedaFormatado;
        }

        /// <summary>
        /// The presenter drives _iconeRentabilidadeView and shows the item tooltip on click. The
        /// subtotal layout gets the tooltip only when the inflated layout has it. The use case must
        /// exist before DeterminarRentabilidadeDoItem, which returns early without it.
        /// </summary>
        private void ConfigurarRentabilidadeDoItem(int? configuracaoRentabilidadeID)
        {
            var visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(_iconeRentabilidadeView,
                mostrarTooltipPedido: false,
                mostrarTooltipItem: true);

            if (_linearLayoutSubtotalSaldoFlex != null)
            {
                visibilidadeRentabilidadePresenter.MostrarTooltipAoClicar(_linearLayoutSubtotalSaldoFlex);
            }

            _determinarRentabilidadeDoItemUsecase = Core.Pedidos.Rentabilidade.DeterminarRentabilidadeDoItemUsecaseFactory.Make(
                Sessao.sessao.EmpresaLogada.ID,
                visibilidadeRentabilidadePresenter);

            DeterminarRentabilidadeDoItem(configuracaoRentabilidadeID);
        }

        private void SelecionarTabelaDePreco(int tabelaPrecoID)
        {
            // Finds the position of the item's table in _tabelasPreco, the same list the adapter
            // was built from. The false argument turns off the selection animation.
            _tabelaPrecoSpinner.SetSelection(_tabelasPreco.FindIndex(tabela => tabela.ID == tabelaPrecoID), false);
        }

        /// <summary>
        /// Only a null minimum price is filled in from the model, so a value already on the
        /// registro is kept.
        /// </summary>
        private void ConfigurarPrecoMinimoItemPedido(Core.Pedidos.ItemPedido itemPedido)
        {
            if (itemPedido.PrecoMinimo == null)
            {
                itemPedido.PrecoMinimo = _modeloItemPedido.PrecoMinimo;
            }
        }

        private void ConfigurarCamposQuantidadeGrade()
        {
            // The grade summary starts at zero. A grade dictionary saved in the intent is then
            // handed to RecuperarQuantidadeDaGrade.
            _quantidadeGrade.Text = "0 " + _produto.Unidade;
            var dicionarioGradeQuantidade = Intent.GetStringExtra(DicionarioGradeQuantidade);
            RecuperarQuantidadeDaGrade(dicionarioGradeQuantidade);
        }

        private void ConfigurarCampoInformacoesAdicionais()
        {
            // Limits additional information to 500 characters.
            CampoTextoLongo(_infoAdicionais, new ValidacaoTexto
            {
                TamanhoMaximo = 500
            });
        }

        private void ConfigurarCampoST()
        {
            // Limits for the ST rate come from the field configuration.
            var configuracoesCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.St);

            AplicarMascaraDecimal(CamposEnum.St, _campoSt, new ValidacaoDecimal
            {
                ValorMinimo = configuracoesCampo.ValorMinimo,
                ValorMaximo = configuracoesCampo.ValorMaximo
            });
        }

        /// <summary>
        /// Adds the multiple to the quantity hint only when it is greater than 1. For example, a
        /// multiple of 6 appends " - vendido em múltiplos de 6".
        /// </summary>
        private void ConfigurarPainelQuantidadesMultiplo()
        {
            if (_modeloItemPedido.ProdutoMultiplo > 1)
            {
                _painelQuantidades.Hint = _painelQuantidades.Hint + " - vendido em múltiplos de " + _modeloItemPedido.ProdutoMultiplo;
            }
        }

        private bool ObterConfiguracaoMostrarGradesDoIntent()
        {
            // A missing extra means false: grades are not opened automatically.
            return Intent.GetBooleanExtra("MostrarGrades", false);
        }

        private bool ObterConfiguracaoAceitarQuantidadeZeroDoIntent()
        {
            // A missing extra means zero quantity is rejected by the quantity validation.
            return Intent.GetBooleanExtra("AceitarQuantidadeZero", false);
        }

        private Core.Pedidos.Pedido ObterPedidoDoBanco()
        {
            // A missing PedidoID extra reads as ID 0.
            return MobileBD.bd.GetItem<Core.Pedidos.Pedido>(Intent.GetIntExtra("PedidoID", 0));
        }

        private Representada ObterRepresentadaDoBanco()
        {
            return MobileBD.bd.GetItem<Representada>(Intent.GetIntExtra("RepresentadaID", 0));
        }

        private InformacoesDaUltimaCompra ObterInformacoesDaUltimaCompra()
        {
            // The last purchase of this product by this client from this company. A null result
            // hides the last-order panel in AtualizarDadosDoUltimoPedidoNaTela.
            return _produtoGateway.ObterInformacoesDaUltimaCompraDoItem(_modeloPedido.Cliente.Id, _representada.ID, _produto.ID);
        }

        /// <summary>
        /// Saves the typed seller discounts and surcharges before the base state, so
        /// OnRestoreInstanceState can rebuild the fields.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            SalvarCamposDeDesconto(outState);
            _acrescimoDoVendedorView.SalvarCamposDeAcrescimo(outState);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Only non-blank texts are saved, so gaps close up. For example, fields "5", "" and "3"
        /// are saved as ["5","3"].
        /// </summary>
        private void SalvarCamposDeDesconto(Bundle outState)
        {
            var descontos = ObterDescontosPreenchidos();
            outState.PutStringArrayList(CamposDescontosDoVendedor, descontos.ToList());
        }

        private List<string> ObterDescontosPreenchidos()
        {
            return _camposDesconto.Where(campoDesconto => !string.IsNullOrWhiteSpace(campoDesconto.Text))
                                    .Select(campoDesconto => campoDesconto.Text)
                                    .ToList();
        }

        /// <summary>
        /// Restores after the base, so the values go into fields that already exist before any are
        /// added.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            RestaurarCamposDeDesconto(savedInstanceState);
            _acrescimoDoVendedorView.RestaurarCamposDeAcrescimo(savedInstanceState);
        }

        /// <summary>
        /// A bundle without the key restores nothing. Each saved text is converted back to a
        /// decimal before being placed.
        /// </summary>
        private void RestaurarCamposDeDesconto(Bundle savedInstanceState)
        {
            var descontos = savedInstanceState.GetStringArrayList(CamposDescontosDoVendedor);

            if (descontos != null)
            {
                var obterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase = new ObterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase();

                foreach (var desconto in descontos)
                {
                    var valor = obterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase.Executar(desconto);
                    PreencherValorOuAdicionarCampo(valor);
                }
            }
        }

        /// <summary>
        /// Fills the first empty seller discount field. Only when every field is filled is a new
        /// one appended.
        /// </summary>
        private void PreencherValorOuAdicionarCampo(decimal valor)
        {
            var campoNaoPreenchido = ObterCampoDeDescontoNaoPreenchido();

            if (campoNaoPreenchido == null)
            {
                AdicionarNovoDesconto(valor);
            }
            else
            {
                campoNaoPreenchido.Text = CamposDoItemDoPedido.DescontoDoVendedor.Apresentar(valor);
            }
        }

        private EditText ObterCampoDeDescontoNaoPreenchido()
        {
            return _camposDesconto.FirstOrDefault(campo => string.IsNullOrWhiteSpace(campo.Text));
        }

        /// <summary>
        /// Masks the net-price field with three validations: required, at least the configured
        /// minimum, and a dynamic check. The dynamic check ignores the typed text. It rebuilds the
        /// seller list from the screen, gathers promotion and policy discounts, and validates the
        /// model's table and average net prices against the seller's limit and then the
        /// poor-profitability block. It returns null when both pass.
        /// </summary>
        private void AplicarMascaraDecimalAosCampos(int pedidoId, int representadaId, List<decimal> descontosEAcrescimosDoVendedor,
            ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase,
            ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter,
            ValidarBloqueioDeRentabilidadeRuimUsecase validarBloqueioDeRentabilidadeRuimUsecase,
            ValidarBloqueioDeRentabilidadeRuimPresenter validarBloqueioDeRentabilidadeRuimPresenter)
        {
            // Makes the seller discount fields grow: CampoAlteradoFoiDescontosDoVendedorAsync adds
            // an empty field whenever none is left.
            _descontosDinamicos = true;

            var configuracoesCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.PrecoLiquido);

            AplicarMascaraDecimal(CamposEnum.PrecoLiquido, _precoLiquido,
                new ValidacaoObrigatorio(),
                new ValidacaoDecimal
                {
                    ValorMinimo = configuracoesCampo.ValorMinimo
                },
                new ValidacaoDinamico { Funcao = _ =>
                {
                    // Refills the shared list in place, so _descontosEAcrescimosDoVendedor sees
                    // the same values afterwards.
                    AtualizarListaDeDescontosEAcrescimosInformados(descontosEAcrescimosDoVendedor);

                    // Holds promotion field values as well as policy field values; both are sent
                    // as promotion rules in the struct below.
                    var descontosDasPoliticas = ObterDescontosDasPoliticas();

                    var itemPedidoStruct = new ItemPedidoStruct
                    {
                        Descontos = descontosEAcrescimosDoVendedor,
                        RegrasItemPedidoPromocao = descontosDasPoliticas.Select(desconto => new RegraItemPedidoStruct { Desconto = desconto }),
                        ProdutoPrecoTabela = _modeloPedido.PrecoTabelaMedioDoItem(_modeloItemPedido),
                        PrecoFinal = _modeloPedido.PrecoLiquidoMedioDoItem(_modeloItemPedido),
                        PrecoMinimo = _modeloItemPedido.PrecoMinimo
                    };

                    var limiteDeAcrescimoEDesconto =
                        validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase.Executar(Sessao.sessao.ColaboradorId, representadaId, itemPedidoStruct);

                    // Any result other than NaoExtrapolou counts as exceeding the limit, and the
                    // presenter supplies the message.
                    if (limiteDeAcrescimoEDesconto.Extrapolou != LimiteDeDescontoEnum.NaoExtrapolou)
                    {
                        return new ErroValidacao(validarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter.ObterMensagemErro());
                    }

                    // The use case reports through the presenter, which then tells whether an
                    // error must be shown. No error means the field is valid.
                    validarBloqueioDeRentabilidadeRuimUsecase.Executar(pedidoId, itemPedidoStruct);

                    if (!validarBloqueioDeRentabilidadeRuimPresenter.ExibirMensagemErro())
                    {
                        return null;
                    }

                    var mensagemErro = validarBloqueioDeRentabilidadeRuimPresenter.ObterMensagemErro();
                    // A profitability block also raises an alert, in addition to the inline
                    // validation error.
                    MostrarMensagemDeErroDeBloqueioPorRentabilidadeRuim(mensagemErro);

                    return new ErroValidacao(mensagemErro);
                }});
        }

        /// <summary>
        /// The dynamic check rounds the typed text, with blank counting as 0, and checks in order:
        /// a positive value unless zero is allowed, at most 999999.99, then enough stock when the
        /// company controls stock and the session's integration configuration blocks products
        /// without stock. For example, with zero allowed "0" passes, while 1000000 fails with the
        /// maximum message.
        /// </summary>
        private void ConfigurarCampoQuantidade(Representada representada, Produto produto, bool aceitarQuantidadeZero)
        {
            _painelQuantidadeUnica.Visibility = ViewStates.Visible;

            var validacoes = new List<IValidacaoCampo>
            {
                new ValidacaoObrigatorio(),
                new ValidacaoDecimal{ ValorMinimo = 0 },
                new ValidacaoDinamico { Funcao = dados =>
                {
                    var quantidade = string.IsNullOrWhiteSpace(dados) ? 0 : CamposDoItemDoPedido.Quantidade.Arredondar(dados);

                    if (!aceitarQuantidadeZero && quantidade <= 0)
                    {
                        return new ErroValidacao("Informe a quantidade.");
                    }

                    if (quantidade > 999999.99m)
                    {
                        return new ErroValidacao("Quantidade máxima excedida.");
                    }

                    if (representada.ControlarEstoque
                        && Sessao.sessao.ConfiguracaoIntegracao != null
                        && Sessao.sessao.ConfiguracaoIntegracao.BloquearProdutosSemEstoque
                        && !produto.SaldoDisponivel(quantidade))
                    {
                        return new ErroValidacao("Quantidade maior que estoque disponível.");
                    }

                    return null;
                }}
            };

            // The multiple validation is added only when the product defines a multiple.
            if (produto.Multiplo != null)
            {
                validacoes.Add(new ValidacaoMultiplo(produto.Multiplo.Value));
            }

            AplicarMascaraDecimal(CamposEnum.Quantidade, _quantidadeEditText, validacoes.ToArray());
        }

        /// <summary>
        /// The quotation field is shown and masked only when the item's currency is not "0".
        /// Otherwise the panel is hidden and the field gets no watcher.
        /// </summary>
        private void ConfigurarCamposPainelCotacao()
        {
            if (_modeloItemPedido.Moeda != "0")
            {
                _painelCotacao.Visibility = ViewStates.Visible;

                var configuracoesCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.CotacaoMoeda);

                AplicarMascaraDecimal(CamposEnum.CotacaoMoeda, _cotacao,
                    new ValidacaoObrigatorio(),
                    new ValidacaoDecimal
                    {
                        ValorMinimo = configuracoesCampo.ValorMinimo
                    });
            }
            else
            {
                _painelCotacao.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The text sent in the intent wins. A missing or empty extra falls back to the product's
        /// grade button text.
        /// </summary>
        private string ObterMensagemDaGrade(Produto produto)
        {
            var textoBotaoGrade = Intent.GetStringExtra("MensagemDaGrade");

            if (string.IsNullOrEmpty(textoBotaoGrade))
            {
                return produto.TextoBotaoGrade;
            }

            return textoBotaoGrade;
        }

        private void CarregarItemPedidoDoIntent()
        {
            // The serialized item is sent by the catalog flow.
            // AbriuEditarItemPedidoAPartirDoResumoDeItens checks the same extra to tell the two
            // flows apart.
            var itemPedidoSerialized = Intent.GetStringExtra("ItemPedidoSerialized");

            if (!string.IsNullOrWhiteSpace(itemPedidoSerialized))
            {
                registro = JsonConvert.DeserializeObject<Core.Pedidos.ItemPedido>(itemPedidoSerialized);
            }
        }

        /// <summary>
        /// A missing or empty extra gives 0. Any other value must parse as a decimal, or the
        /// exception lands in CarregarDados' catch.
        /// </summary>
        private decimal ObterPercentualDeDescontoDasPromocoesDoIntent()
        {
            var percentualDeDescontoDasPromocoes = Intent.GetStringExtra("PercentualDeDescontosDasPromocoes");

            if (!string.IsNullOrEmpty(percentualDeDescontoDasPromocoes))
            {
                return decimal.Parse(percentualDeDescontoDasPromocoes);
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Also stores the intent's product ID into registro before the read, so registro.ProdutoID
        /// always matches the loaded product.
        /// </summary>
        private Produto CarregarProdutoDoBanco()
        {
            registro.ProdutoID = Intent.GetIntExtra("ProdutoID", 0);
            return MobileBD.bd.GetItem<Produto>(registro.ProdutoID);
        }

        /// <summary>
        /// The footer variant decides which views the subtotal, weight, progress bar and saldo flex
        /// fields point to. It must run before any recalculation uses _progressBarCalculos.
        /// </summary>
        private void ConfigurarCamposDoRodape()
        {
            if (_temAcessoAoRecursoDeSaldoFlex)
            {
                CarregarLayoutSaldoFlex();
                _rodapeSaldoFlex.Visibility = ViewStates.Visible;

                // The lambda cannot be unsubscribed, and it runs the saldo flex dialog as a
                // fire-and-forget task.
                _linearLayoutSaldoFlex.Click += (_, _) => TaskExceptions.TentarExecutar(ApresentarDialogDetalhesSaldoFlexAsync());
            }
            else
            {
                CarregarLayoutRodapePadrao();
                _rodapeAntigo.Visibility = ViewStates.Visible;
            }
        }

        private void ConfigurarCamposDoProduto(Produto produto, string mensagemDaGrade)
        {
            // The unit label is hidden when the product has no unit.
            _unidadeDoProduto.Visibility = string.IsNullOrEmpty(produto.Unidade) ? ViewStates.Gone : ViewStates.Visible;
            _unidadeDoProduto.Text = produto.Unidade;

            // The crossed-out table price shows next to the red final price when a promotion
            // applies.
            _precoOriginalDoProduto.Visibility = DeveExibirPrecoOriginalDoProduto(produto);
            _precoOriginalDoProduto.Text = CamposDoProduto.PrecoTabela.ApresentarComMoeda(_modeloItemPedido.ProdutoPrecoTabela, _modeloItemPedido.Moeda);
            _precoOriginalDoProduto.PaintFlags |= PaintFlags.StrikeThruText;

            AtualizaPrecoFinalDoProduto();
            // The final price is red when a promotion discount above zero applies, and black
            // otherwise.
            _precoFinalDoProduto.SetTextColor(produto.PercentualDeDescontosDasPromocoes > decimal.Zero ? Color.Red : Color.Black);
            _quantidadeDoProduto.Text = _modeloItemPedido.QuantidadeFormatada;
            _mensagemDaGradeTexto.Text = mensagemDaGrade;
        }

        /// <summary>
        /// For example, a 10% promotion on a GradeV2 item shows the original price. The same
        /// promotion on a GradeV3 item hides it, as does any item without a promotion.
        /// </summary>
        private ViewStates DeveExibirPrecoOriginalDoProduto(Produto produto)
        {
            bool temDescontosDasPromocoes = produto.PercentualDeDescontosDasPromocoes > decimal.Zero;
            bool naoUsaGradeV3 = _modeloItemPedido.Quantidade.VersaoGrade != VersaoGrade.GradeV3;

            bool exibirPrecoOriginal = temDescontosDasPromocoes && naoUsaGradeV3;
            return exibirPrecoOriginal ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Colours depend on whether the quantity exceeds the adjusted stock. With stock 5 and
        /// quantity 8, both labels turn red; with stock 10, the stock label uses the success colour
        /// and the quantity stays black. The stock text uses two decimals.
        /// </summary>
        private void ConfigurarVisibilidadeDoEstoqueECores(bool controlaEstoque, decimal saldoEstoqueAjustado, decimal quantidade)
        {
            if (controlaEstoque)
            {
                bool quantidadeSuperiorAQueOEstoqueSuporta = saldoEstoqueAjustado < quantidade;

                _quantidadeProdutosEstoque.SetTextColor(
                    quantidadeSuperiorAQueOEstoqueSuporta
                        ? this.ObterCor(Resource.Color.vermelho)
                        : this.ObterCor(Resource.Color.cal_text_success));

                _quantidadeDoProduto.SetTextColor(
                    quantidadeSuperiorAQueOEstoqueSuporta
                        ? this.ObterCor(Resource.Color.vermelho)
                        : Color.Black);

                _quantidadeProdutosEstoque.Visibility = ViewStates.Visible;
                _quantidadeProdutosEstoque.Text = $"{Resources.GetString(Resource.String.txt_estoque)} {(saldoEstoqueAjustado):N2}";
            }
            else
            {
                _quantidadeProdutosEstoque.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// A product without images, or without a resolved path, gets the shorter panel height. The
        /// counter becomes Invisible, keeping its space, while the image is Gone. Otherwise a click
        /// handler opens the image detail after any pending recalculation, with a progress dialog
        /// shown meanwhile.
        /// </summary>
        private void ConfigurarImagemDoProduto(Produto produto, string caminhoDaImagemDoProduto)
        {
            if (produto.QuantidadeImagens == 0 || caminhoDaImagemDoProduto == null)
            {
                _painelDaImagem.LayoutParameters.Height = UtilsAndroid.ConverterPixelParaDp(this, Resource.Dimension.edicao_pedido_altura_final_mobile_quando_nao_possui_imagem);
                _imagemPrincipalDoProduto.Visibility = ViewStates.Gone;
                _contadorImagensDoProduto.Visibility = ViewStates.Invisible;
            }
            else
            {
                _painelDaImagem.LayoutParameters.Height = UtilsAndroid.ConverterPixelParaDp(this, Resource.Dimension.edicao_pedido_altura_final_mobile_quando_possui_imagem);
                _painelDaImagem.Click += async (sender, e) =>
                {
                    var dialog = new CustomDialog(
                        this,
                        TipoDialog.Progresso,
                        null,
                        Resources.GetString(Resource.String.txt_aguarde),
                        null,
                        null,
                        null);

                    dialog.BarraDeProgressoIndeterminada = true;
                    dialog.Show();

                    try
                    {
                        // Waits for the pending recalculation before opening the images.
                        if (_tcsThrottle != null)
                        {
                            await _tcsThrottle.Task;
                        }

                        DetalheImagens.Apresentar(this, _modeloItemPedido.ProdutoId);
                    }
                    finally
                    {
                        dialog.Dismiss();
                        dialog.Dispose();
                    }
                };

                // Loads the first image from the path resolved during CarregarDados.
                ImagemService.Make(this)
                             .Carregar(caminhoDaImagemDoProduto)
                             .Em(_imagemPrincipalDoProduto);

                _imagemPrincipalDoProduto.Visibility = ViewStates.Visible;
                _contadorImagensDoProduto.Visibility = ViewStates.Visible;
                _contadorImagensDoProduto.Text = string.Format("{0}", produto.QuantidadeImagens);
            }
        }

        private void ConfigurarDetalhesDoProduto(Produto produto)
        {
            _nomeProduto.Text = _modeloItemPedido.ProdutoNome;
            _painelDaPromocao.Visibility = produto.PercentualDeDescontosDasPromocoes > 0 ? ViewStates.Visible : ViewStates.Gone;
            _percentualDescontoPromocao.Text = "-" + CamposDoItemDoPedido.DescontoDePromocao.ApresentarComSimbolo(produto.PercentualDeDescontosDasPromocoes);
            // A blank product code is shown as "Sem código".
            _codigoDoProduto.Text = string.IsNullOrWhiteSpace(_modeloItemPedido.ProdutoCodigo) ? "Sem código" : _modeloItemPedido.ProdutoCodigo;

            ConfigurarPainelDoIpi(produto);

            // The "about" panel appears only when the product has an observation. A null
            // observation is treated as empty text.
            _painelSobreProduto.Visibility = string.IsNullOrWhiteSpace(produto.Observacao) ? ViewStates.Gone : ViewStates.Visible;
            var observacaoProduto = produto.Observacao ?? string.Empty;
            _sobreProduto.SetarTextoTruncavelComLink(observacaoProduto);
            // "Ver mais" removes the line limit and the ellipsis, then hides itself.
            _sobreProdutoVerMais.Click += (s, e) =>
            {
                _sobreProduto.SetMaxLines(int.MaxValue);
                _sobreProduto.Ellipsize = null;
                _sobreProdutoVerMais.Visibility = ViewStates.Gone;
            };

            // Hides "ver mais" when the laid-out text already equals the whole observation. Before
            // layout, Layout is null and the empty fallback matches only an empty observation.
            if ((_sobreProduto?.Layout?.Text ?? string.Empty) == observacaoProduto)
            {
                _sobreProdutoVerMais.Visibility = ViewStates.Gone;
            }

            ConfigurarProdutoPesoBruto();

            _textoReposicao.Visibility = ViewStates.Gone;
            ConfigurarPainelJaAdicionado();
        }

        private void ConfigurarProdutoPesoBruto()
        {
            // A blank formatted gross weight hides the weight panel; otherwise the panel shows it.
            if (string.IsNullOrWhiteSpace(_modeloItemPedido.ProdutoPesoBrutoFormatado))
            {
                _painelTotalPesoBruto.Visibility = ViewStates.Gone;
            }
            else
            {
                _totalPesoBruto.Text = _modeloItemPedido.ProdutoPesoBrutoFormatado;
            }
        }

        /// <summary>
        /// IPI is hidden when the order's client has SUFRAMA configured, or when the product's IPI
        /// is null or zero.
        /// </summary>
        private void ConfigurarPainelDoIpi(Produto produto)
        {
            if (ClienteDoPedidoTemSuframaConfigurada() || produto.IPI == null || produto.IPI == 0)
            {
                OcultarPainelIpi();
            }
            else
            {
                ExibirPainelIpi();
            }
        }

        private void OcultarPainelIpi()
        {
            _painelIpi.Visibility = ViewStates.Gone;
        }

        private void ExibirPainelIpi()
        {
            _painelIpi.Visibility = ViewStates.Visible;
            // The label comes from the view model and the value from the item model.
            _painelIpi.Hint = _edicaoItemPedidoViewModel.LabelIPI;
            _campoIpi.Text = _modeloItemPedido.IPIFormatado;
        }

        private bool ClienteDoPedidoTemSuframaConfigurada()
        {
            return !string.IsNullOrEmpty(_pedido.Cliente.Suframa);
        }

        /// <summary>
        /// A missing extra counts as true and hides the panel with Invisible, keeping its space.
        /// When duplicates are allowed, the panel appears only if the quantity already in the order
        /// is above zero, as "Já adicionado (n)" formatted to two decimals.
        /// </summary>
        private void ConfigurarPainelJaAdicionado()
        {
            var naoPermiteDuplicarItensNoPedido = Intent.GetBooleanExtra("NaoPermiteDuplicarItensNoPedido", true);

            if (naoPermiteDuplicarItensNoPedido)
            {
                _painelJaAdicionado.Visibility = ViewStates.Invisible;
            }
            else
            {
                // The quantity arrives as a double extra and is converted to decimal before
                // comparing and formatting.
                var qtdeJaAdicionada = Convert.ToDecimal(Intent.GetDoubleExtra("QtdeJaAdicionada", 0));
                _painelJaAdicionado.Visibility = qtdeJaAdicionada > 0 ? ViewStates.Visible : ViewStates.Invisible;
                _textoJaAdicionadoComQuantidade.Text = "Já adicionado (" + Formatacao.NumeroDecimalInteiro(qtdeJaAdicionada, 2) + ")";
            }
        }

        /// <summary>
        /// Uses its own gateway fixed to today's date, separate from _promocaoGateway.
        /// </summary>
        private static IEnumerable<IPolitica> ObterPromocoesAtivas(int representadaID)
        {
            var promocaoGateway = new PromocaoGatewaySQLite(DateTime.Today);
            var promocoes = promocaoGateway.ObterPromocoesAtivas(representadaID);
            return promocoes;
        }

        /// <summary>
        /// Runs the catalog discount calculation on a one-product array and takes the applied rules
        /// of its single result.
        /// </summary>
        private IEnumerable<IRegra> ObterRegrasAplicadas(Produto produto)
        {
            return CatalogoProdutosController.CalculaDescontosDasPoliticasEAtribuiAoProduto(new[] { produto }, _promocoesAtivas)
                .First()
                .RegrasAplicadas;
        }

        /// <summary>
        /// For a new item, applied promotion rules lock the net price and show the description, and
        /// the fields come from the model's promotion discounts. For an existing item, only
        /// promotion discounts in the model lock the price and create fields. Either way, when
        /// discounts and surcharges are both forbidden, the net price is locked.
        /// </summary>
        private void ConfigurarCamposDescontoDaPromocao()
        {
            _descricaoDescontoPromocao.Visibility = ViewStates.Gone;

            if (EstaCadastrandoNovoItem())
            {
                if (_regrasAplicadas.Any())
                {
                    _precoLiquido.Enabled = false;
                    _descricaoDescontoPromocao.Visibility = ViewStates.Visible;
                }
                else if (!PermiteAcrescimoOuDesconto())
                {
                    _precoLiquido.Enabled = false;
                }

                CriarCamposDeDescontoDaPromocaoModelo(_modeloItemPedido.DescontosDePromocao);
            }
            else
            {
                if (_modeloItemPedido.DescontosDePromocao.Any())
                {
                    _precoLiquido.Enabled = false;
                    _descricaoDescontoPromocao.Visibility = ViewStates.Visible;

                    CriarCamposDeDescontoDaPromocaoModelo(_modeloItemPedido.DescontosDePromocao);
                }
                else if (!PermiteAcrescimoOuDesconto())
                {
                    _precoLiquido.Enabled = false;
                }
            }
        }

        private bool EstaCadastrandoNovoItem()
        {
            // Negative model IDs mark items not yet saved.
            return _modeloItemPedido.Id < 0;
        }

        private void CriarCamposDeDescontoDaPromocaoModelo(IEnumerable<Desconto> descontos)
        {
            foreach (var desconto in descontos)
            {
                // A rule already on screen is skipped, so calling this again creates no duplicate
                // fields.
                if (_camposDescontoDaPromocao.ContainsKey(desconto.RegraId)) continue;

                _camposDescontoDaPromocao.Add(desconto.RegraId, (EditText)ObterCampoDeDescontoDaPromocaoOuPoliticaModelo(desconto, Resource.Id.painelDeDescontoDaPromocao, CamposEnum.DescontoDePromocao));
            }
        }

        /// <summary>
        /// Builds one promotion field in the given panel. The label comes from the policy name and
        /// maximum, the view model validates against the maximum, and the field is disabled when
        /// the discount is not editable.
        /// </summary>
        private DescontoDePoliticaView ObterCampoDeDescontoDaPromocaoOuPoliticaModelo(Desconto desconto, int painelDeDescontoResourceId, CamposEnum tipoDoCampo, int? index = null)
        {
            var viewModel = new DescontoDePoliticaViewModel(desconto.DescontoAplicado, desconto.DescontoMaximo);
            var textoDoDesconto = Core.PoliticasComerciais.PoliticaPresenter.ObterLabelDoDesconto(desconto.PoliticaNome, desconto.DescontoMaximo);
            var campoDesconto = AdicionarCampoCadastro(FindViewById<LinearLayout>(painelDeDescontoResourceId), textoDoDesconto, index);
            var validacaoDesconto = viewModel.ObterValidadorDeDesconto();

            AplicarMascaraDecimal(tipoDoCampo, campoDesconto, validacaoDesconto);
            var descontoDePoliticaView = new DescontoDePoliticaView(campoDesconto, viewModel);

            if (!desconto.Editavel)
            {
                campoDesconto.Enabled = false;
            }
            return descontoDePoliticaView;
        }

        /// <summary>
        /// Policy counterpart of the method above. It also passes the saldo flex flag to the label
        /// and gives the view the watcher stored by AplicarMascaraDecimal. That call must come
        /// first, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        private DescontoDePoliticaView ObterCampoDeDescontoDaPromocaoOuPolitica(Desconto regraConsolidada, int painelDeDescontoResourceId, CamposEnum tipoDoCampo, int? index = null)
        {
            var viewModel = new DescontoDePoliticaViewModel(regraConsolidada.DescontoAplicado, regraConsolidada.DescontoMaximo);
            var textoDoDesconto = Core.PoliticasComerciais.PoliticaPresenter.ObterLabelDoDesconto(regraConsolidada.PoliticaNome, regraConsolidada.DescontoMaximo, regraConsolidada.MovimentaSaldoFlex);
            var campoDesconto = AdicionarCampoCadastro(FindViewById<LinearLayout>(painelDeDescontoResourceId), textoDoDesconto, index);
            var validacaoDesconto = viewModel.ObterValidadorDeDesconto();

            AplicarMascaraDecimal(tipoDoCampo, campoDesconto, validacaoDesconto);
            var descontoDePoliticaView = new DescontoDePoliticaView(campoDesconto, viewModel, _watchersCampos[campoDesconto]);

            if (!regraConsolidada.Editavel)
            {
                campoDesconto.Enabled = false;
            }
            return descontoDePoliticaView;
        }


        /// <summary>
        /// Each rule's screen position is inserted into _posicaoDosCamposDescontoDaPolitica at
        /// once, so later rules in the same pass compute their index with earlier new fields
        /// counted. The dictionary entries are merged after the loop. RegraId values in the list
        /// must be unique, because a repeated one would make novoCampos.Add throw
        /// ArgumentException.
        /// </summary>
        private void CriarCamposDeDescontoDaPolitica(List<Desconto> descontosDePolitica)
        {
            var novoCampos = new Dictionary<string, DescontoDePoliticaView>();
            for (var index = 0; index < descontosDePolitica.Count; index++)
            {
                Desconto regraConsolidada = descontosDePolitica.ElementAt(index);
                // The key combines rule and product, and the same format is rebuilt in
                // ObterIndiceParaAdicionarOCampo, LimparCamposDeDescontoDaPolitica and
                // ObterDescontoPoliticasDaTelaSeAlterado. All four must stay in step.
                string chave = regraConsolidada.RegraId + "_" + _produto.ID;
                if (!_camposDescontoDaPolitica.Any(politica => politica.Key == chave))
                {
                    var ordem = ObterIndiceParaAdicionarOCampo(index, descontosDePolitica);
                    DevLogGateway.LogarConsole($"CriarCamposDeDescontoDaPolitica: {ordem} {regraConsolidada.PoliticaNome}");
                    novoCampos.Add(chave, ObterCampoDeDescontoDaPromocaoOuPolitica(regraConsolidada, Resource.Id.painelDeDescontoDaPolitica, CamposEnum.DescontoDePolitica, ordem));
                    _posicaoDosCamposDescontoDaPolitica.Insert(ordem, chave);
                }
            }

            foreach (var campo in novoCampos)
            {
                _camposDescontoDaPolitica.Add(campo.Key, campo.Value);
            }
        }

        /// <summary>
        /// The first rule goes to 0 and the last to Count - 1. A middle rule goes before the first
        /// on-screen field whose rule comes later in the list, or at the end otherwise. For
        /// example, with rules [A,B,C] and only A and C on screen, B (ordem 1) finds C at index 2,
        /// takes C's position 1, and the screen reads A,B,C.
        /// </summary>
        private int ObterIndiceParaAdicionarOCampo(int ordem, List<Desconto> regrasConsolidadas)
        {
            var indice = _posicaoDosCamposDescontoDaPolitica.Count; //adiciona no final
            if (ordem == 0)
            {
                indice = 0; //adiciona na frente
            }
            else if (ordem == regrasConsolidadas.Count - 1)
            {
                indice = regrasConsolidadas.Count - 1; //adiciona no final
            }
            else
            {
                foreach (var chaveEmTela in _posicaoDosCamposDescontoDaPolitica)
                {
                    // A key whose rule is not in the list gives -1, which is never greater than
                    // ordem, so it is passed over.
                    var indexNaLogica = regrasConsolidadas.FindIndex(r => r.RegraId + "_" + _produto.ID == chaveEmTela);
                    if (ordem < indexNaLogica)
                    {
                        indice = _posicaoDosCamposDescontoDaPolitica.IndexOf(chaveEmTela);
                        break;
                    }
                }
            }
            return indice;
        }

        /// <summary>
        /// Called after every refresh. It first restores the net price editability from the rules,
        /// then removes fields whose rule left the model. When policy discounts remain, it locks
        /// the price again and adds fields only for new rules. Existing fields are kept rather than
        /// rebuilt, so their typed values survive.
        /// </summary>
        private void AtualizaCamposDePolitica()
        {
            DefinirSePrecoLiquidoPodeSerEditado();
            var descontosDePolitica = _modeloItemPedido.DescontosDePolitica;
            if (!descontosDePolitica.Any())
            {
                _painelDeDescontoPolitica.Visibility = ViewStates.Gone;
                _descricaoDescontoPolitica.Visibility = ViewStates.Gone;
                LimparCamposDeDescontoDaPolitica(descontosDePolitica);
            }
            else
            {
                LimparCamposDeDescontoDaPolitica(descontosDePolitica);
                _precoLiquido.Enabled = false;
                _descricaoDescontoPolitica.Visibility = ViewStates.Visible;
                _painelDeDescontoPolitica.Visibility = ViewStates.Visible;
                CriarCamposDeDescontoDaPolitica(descontosDePolitica.ToList());
            }
        }

        /// <summary>
        /// Removes every field whose key no longer matches a rule in the model. The keys are
        /// collected and deleted from both collections after the loop, because removing entries
        /// while enumerating the dictionary would break the enumerator.
        /// </summary>
        private void LimparCamposDeDescontoDaPolitica(IReadOnlyList<Desconto> descontosDePolitica)
        {
            if (_camposDescontoDaPolitica.Count <= 0) return;

            var chavesParaRemover = new List<string>();
            foreach (var entry in _camposDescontoDaPolitica)
            {
                // The field's row is detached from the layout, its validations are dropped and the
                // view is disposed before the key is queued for removal.
                if (!descontosDePolitica.Any(regra => regra.RegraId + "_" + _produto.ID == entry.Key))
                {
                    ((LinearLayout)entry.Value.AsView().Parent.Parent.Parent)?.RemoveView(entry.Value.AsView().Parent.Parent as LinearLayout);
                    ValidacoesEditText.Remove((EditText)entry.Value);
                    entry.Value.Dispose();
                    chavesParaRemover.Add(entry.Key);
                }
            }

            chavesParaRemover.ForEach(chave =>
            {
                _camposDescontoDaPolitica.Remove(chave);
                _posicaoDosCamposDescontoDaPolitica.Remove(chave);
            });
        }

        private void DefinirSePrecoLiquidoPodeSerEditado()
        {
            _precoLiquido.Enabled = PermiteEditarPrecoLiquido;
        }

        /// <summary>
        /// The price is locked when policies are ignored for the order, or the item has no policy
        /// discounts, and any policy or promotion field exists. It is also locked for GradeV3 with
        /// specific prices. Otherwise it is editable only when discounts or surcharges are allowed.
        /// For example, an order that considers policies and an item with policy discounts fall
        /// through to the permission flags, and AtualizaCamposDePolitica then locks the price.
        /// </summary>
        private bool PermiteEditarPrecoLiquido
        {
            get
            {
                if (PoliticasNaoDevemSerConsideradas() || NaoPossuiPoliticas())
                {
                    if (PossuiDescontosDePoliticaOuPromocao())
                    {
                        return false;
                    }
                }

                if (GradeV3PossuiPrecosEspecificos())
                {
                    return false;
                }

                return PermiteAcrescimoOuDesconto();
            }
        }

        private bool NaoPossuiPoliticas()
        {
            return !_modeloItemPedido.DescontosDePolitica.Any();
        }

        private bool PoliticasNaoDevemSerConsideradas()
        {
            return !_pedido.PoliticasDevemSerConsideradas;
        }

        private bool PossuiDescontosDePoliticaOuPromocao()
        {
            return _camposDescontoDaPolitica.Any()
                   || _camposDescontoDaPromocao.Any();
        }

        private bool GradeV3PossuiPrecosEspecificos()
        {
            return _modeloItemPedido.VersaoGrade == VersaoGrade.GradeV3
                   && _produto.PrecosEspecificos;
        }

        private bool PermiteAcrescimoOuDesconto()
        {
            return _permiteAdicionarDesconto || _permiteAdicionarAcrescimo;
        }

        private static void PoliticaForcarPrecoFinalDoItemPedidoClonePraPrecoTabela(IItemPedido clone)
        {
            // The suggestion search runs on the clone with its final price set to the table price.
            clone.PrecoFinal = clone.ProdutoPrecoTabela;
        }

        /// <summary>
        /// The search works on clones of the order and item, and _itemPedido keeps the item clone.
        /// In on-demand mode only the model's SugestaoDeDescontos is checked; otherwise the
        /// suggestion use case runs on the clones. The icon is notified as suggestible only when
        /// there are suggestions and the clone's quantity is above zero.
        /// </summary>
        private async Task ApresentarSugestoesConformePolitica()
        {
            var pedidoClone = _pedido.Clone();

            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();

            IItemPedido itemPedidoClone = Helper.ConverterDoModeloParaItemPedido(_modeloItemPedido, Sessao.sessao.EmpresaLogada.ID, obterUrlDaImagemDoProduto);
            itemPedidoClone.Pedido = pedidoClone;

            _itemPedido = itemPedidoClone;

            PoliticaForcarPrecoFinalDoItemPedidoClonePraPrecoTabela(itemPedidoClone);

            List<RegraAvaliada> sugestoesDePolitica = new();
            var deveMostrarSugestoes = false;

            if (_deveCarregarSugestoesDeDescontosSobDemanda)
            {
                deveMostrarSugestoes = _modeloItemPedido.SugestaoDeDescontos.Any();
            }
            else
            {
                sugestoesDePolitica = (await _obterSugestoesDePolitica.ExecutarAsync(pedidoClone, itemPedidoClone)).ToList();
                deveMostrarSugestoes = sugestoesDePolitica.Any();
            }

            if (deveMostrarSugestoes && itemPedidoClone.Quantidade > 0)
            {
                if (_deveCarregarSugestoesDeDescontosSobDemanda)
                {
                    _politicaSugestoesIcone.NotificarItemSugerivel(_modeloItemPedido.ProdutoId);
                }
                else
                {
                    _politicaSugestoesIcone.NotificarItemSugerivel(_modeloItemPedido.ProdutoId, sugestoesDePolitica);
                }
            }
            else
            {
                _politicaSugestoesIcone.NotificarItemNaoSugerivel(_modeloItemPedido.ProdutoId);
            }

            //Habilitar o botão de sugestão de quantidade apenas se o produto não utilizar grade
            _politicaSugestoesIcone.DesativarBotaoQuantidadeSugerivel = _modeloItemPedido.UsaGrade;
        }

        /// <summary>
        /// Creates one field per existing seller discount plus two empty ones. For example,
        /// discounts [5,2] give fields "5", "2", "", "". A zero value leaves its field blank,
        /// because AdicionarNovoDesconto writes only positive values.
        /// </summary>
        private void AdicionarCamposDeDescontos()
        {
            var descontos = _modeloItemPedido.ApenasDescontosDoVendedor.ToList();

            var quantidadeDeDescontosAExibir = descontos.Count + 2;

            for (var i = 0; i < quantidadeDeDescontosAExibir; i++)
            {
                AdicionarNovoDesconto(i < descontos.Count ? descontos[i] : 0);
            }
        }

        /// <summary>
        /// GradeV3 with specific prices hides the footer icon and skips the calculation, since
        /// CriarItemGradeV3 shows one icon per grade item instead. Otherwise a struct is built from
        /// the model's average net price, the minimum price and the table price of the selected
        /// spinner row, with the screen seller list when it is not empty. It returns early until
        /// ConfigurarRentabilidadeDoItem has created the use case.
        /// </summary>
        private void DeterminarRentabilidadeDoItem(int? configuracaoRentabilidadeId)
        {
            if (_produto.UsaGradeV3() && _produto.PrecosEspecificos)
            {
                if (_iconeRentabilidadeNoRodapeView != null)
                {
                    _iconeRentabilidadeNoRodapeView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (_determinarRentabilidadeDoItemUsecase == null)
                {
                    return;
                }

                var descontosEAcrescimos = _modeloItemPedido.DescontosEAcrescimosDoVendedor;

                if (_descontosEAcrescimosDoVendedor.Any())
                {
                    descontosEAcrescimos = _descontosEAcrescimosDoVendedor;
                }

                var itemPedidoStruct = new ItemPedidoStruct(0,
                    _modeloPedido.PrecoLiquidoMedioDoItem(_modeloItemPedido),
                    _modeloItemPedido.PrecoMinimo,
                    ObterPrecoDaTabelaDePrecoSelecionada(_tabelasPreco, _produto),
                    descontos: descontosEAcrescimos.ToList());

                // Promotion and policy rules contribute only their applied discount percentages.
                itemPedidoStruct.RegrasItemPedidoPromocao = _modeloItemPedido.DescontosDePromocao.Select(desconto => new RegraItemPedidoStruct { Desconto = desconto.DescontoAplicado });
                itemPedidoStruct.RegrasItemPedidoPolitica = _modeloItemPedido.DescontosDePolitica.Select(desconto => new RegraItemPedidoStruct { Desconto = desconto.DescontoAplicado });

                // ContinueWith runs whatever the outcome of the calculation. On the UI thread it
                // copies the header icon's visibility and drawable into the footer icon when that
                // icon exists.
                TaskExceptions.TentarExecutar(
                    _determinarRentabilidadeDoItemUsecase.ExecutarAsync(itemPedidoStruct, configuracaoRentabilidadeId)
                        .ContinueWith(task =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (_iconeRentabilidadeNoRodapeView is not null)
                                {
                                    _iconeRentabilidadeNoRodapeView.Visibility = _iconeRentabilidadeView.Visibility;
                                    _iconeRentabilidadeNoRodapeView.SetImageDrawable(_iconeRentabilidadeView.Drawable);
                                }
                            });
                        }));
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var inflater = MenuInflater;
            inflater.Inflate(Resource.Menu.menu_comum, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's Home button closes the screen without saving.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Without a last purchase the panel is hidden. Otherwise it shows the order number, the
        /// quantity with its net price in the product currency, and the date, and wires the button
        /// once with the -= then += pair.
        /// </summary>
        private void AtualizarDadosDoUltimoPedidoNaTela()
        {
            if (_informacoesDaUltimaCompra == null)
            {
                _painelInformacoesUltimoPedido.Visibility = ViewStates.Gone;
            }
            else
            {
                _painelInformacoesUltimoPedido.Visibility = ViewStates.Visible;

                _numeroDoUltimoPedido.Text = string.Format("Comprado no pedido #{0}", _informacoesDaUltimaCompra.Numero);

                _ultimaQuantidade.Text = string.Format("Qtde: {0} x {1}",
                    _informacoesDaUltimaCompra.Quantidade,
                    CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(_informacoesDaUltimaCompra.PrecoFinal, _produto.Moeda));

                _ultimoPedido.Text = "Em " + _informacoesDaUltimaCompra.Data.ToShortDateString();

                _btnUltimoPedido.Click -= UltimoPedidoClicado;
                _btnUltimoPedido.Click += UltimoPedidoClicado;
            }
        }

        private void AtualizarTotalPesoBrutoModelo()
        {
            // The weight layouts appear only when the item's total gross weight is above zero.
            if (!ModeloItemPedidoPossuiPesoBruto())
            {
                EsconderLayoutPesoBruto();
                return;
            }

            ExibirLayoutPesoBruto();

            _totalPesoBrutoPedido.Text = _modeloItemPedido.PesoBrutoTotalFormatado;
            _campoPrecoMedioPorKilo.Text = _modeloItemPedido.PrecoMedioPorQuiloFormatadoComMoeda;
        }

        /// <summary>
        /// With an ICMS ST configuration, the field is disabled and filled with the model's
        /// formatted rate. deveAtualizarCampoSt forces the write in any case. Only the exact text
        /// "0" hides the panel. Each view change is posted with RunOnUiThread.
        /// </summary>
        private void CalcularStDoItemPedido(bool deveAtualizarCampoSt = false)
        {
            var textoCampoSt = _modeloPedido.AliquotaStFormatadoDoItem(_modeloItemPedido);

            if (_modeloItemPedido.ConfiguracaoIcmsSt != null)
            {
                RunOnUiThread(() =>
                {
                    _campoSt.Enabled = false;
                    _campoSt.Text = textoCampoSt;
                });
            }

            if (deveAtualizarCampoSt)
            {
                RunOnUiThread(() => { _campoSt.Text = textoCampoSt; });
            }

            var deveEsconderCampoST = textoCampoSt == "0";
            RunOnUiThread(() =>
            {
                if (!deveEsconderCampoST)
                {
                    _painelSt.Visibility = ViewStates.Visible;
                    _painelSt.Hint = _edicaoItemPedidoViewModel.LabelST;
                }
                else
                {
                    _painelSt.Visibility = ViewStates.Gone;
                }
            });
        }

        private List<ITabelaPreco> ObterItensDaTabelaDePrecoDoBanco()
        {
            // Lists the tables available to this collaborator for the order's client and company,
            // given the item's current table.
            return ListarTabelaDePrecoParaEditarItemPedidoUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId)
                .Executar(_modeloPedido.Cliente.Id, _modeloPedido.Representada.Id, _modeloItemPedido.TabelaPrecoId);
        }

        /// <summary>
        /// Builds the spinner rows from the same list and in the same order as _tabelasPreco, so a
        /// spinner position indexes that list directly.
        /// </summary>
        private void AtribuirTabelasDePrecoAoSpinner(IEnumerable<ITabelaPreco> tabelasPreco)
        {
            _tabelaPrecoSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem,
                tabelasPreco.Select(ObterTextoDaTabelaDePreco).ToArray());

            if (_tabelaPrecoSpinner.Adapter is ArrayAdapter adapter)
            {
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            }
        }

        /// <summary>
        /// Without product-specific prices, a row shows the product's price in that table with
        /// currency, then " - ", then the table name. With specific prices, it shows the name only.
        /// </summary>
        private string ObterTextoDaTabelaDePreco(ITabelaPreco tabela)
        {
            if (!_produto.PrecosEspecificos)
            {
                return CamposDoProduto.PrecoTabela.ApresentarComMoeda(tabela.BuscarPrecoProduto(_produto), _produto.Moeda) + " - " + tabela.Nome;
            }

            return tabela.Nome;
        }

        /// <summary>
        /// An async void event handler. It loads the last order off the UI thread and opens its
        /// editing screen only when the lookup returns a Pedido.
        /// </summary>
        protected async void UltimoPedidoClicado(object sender, EventArgs e)
        {
            var pedido = await AppTask.Run(() => _pedidoGateway.ObterPorId(_informacoesDaUltimaCompra.PedidoID)) is Core.Pedidos.Pedido pedidoResult
                ? pedidoResult
                : null;

            if (pedido != null)
            {
                NavegarParaEdicaoPedidoPresenter.Apresentar(this, pedido);
            }
        }

        /// <summary>
        /// The tablet editor is used only on a tablet and when the item has a size/colour grade,
        /// using the new-record flag or the edit flag. The method sends IDs, the stock-control flag
        /// and the current grade quantities as JSON. It stages both models in
        /// EdicaoItemPedidoApresentar for the grade activity, then waits for the GRADE result.
        /// </summary>
        private void DefinirGradeClicado(object sender, EventArgs e)
        {
            var versaoTablet = UtilsAndroid.EstaUsandoTablet(this);

            if (versaoTablet)
            {
                if (registro.IsNovoRegistro())
                {
                    versaoTablet &= registro.PossuiGradeTamanhoCor;
                }
                else
                {
                    versaoTablet &= registro.PossuiGradeTamanhoCorEdicao;
                }
            }

            var activityGrade = ObterTipoActivityGrade(versaoTablet);

            Intent activity = new Intent(this, activityGrade);

            activity.PutExtra(ChaveParametroRegistroId, registro.ID);
            activity.PutExtra("ProdutoID", _produto.ID);
            activity.PutExtra("GrupoGrade", _modeloItemPedido.GrupoGrade);
            activity.PutExtra("PedidoID", _pedido.ID);
            activity.PutExtra("RepresentadaControlaEstoque", _representada.ControlarEstoque);

            activity.PutExtra(DicionarioGradeQuantidade, JsonConvert.SerializeObject(_modeloItemPedido.Quantidade.ConverterParaDicionarioGradeV2()));

            EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela = _modeloItemPedido;
            EdicaoItemPedidoApresentar.ModeloPedidoCarregamento = _modeloPedido;
            StartActivityForResult(activity, (int)RequestCode.GRADE);
        }

        private Type ObterTipoActivityGrade(bool versaoTablet)
        {
            // GradeV3 always uses its own activity. GradeV2 uses the tablet or phone editor, and
            // any other version falls back to the phone editor.
            return _produto.VersaoGrade switch
            {
                VersaoGrade.GradeV2 => versaoTablet ? typeof(EdicaoGradeTablet) : typeof(EdicaoGrade),
                VersaoGrade.GradeV3 => typeof(EdicaoGradeV3Activity),
                _ => typeof(EdicaoGrade)
            };
        }

        /// <summary>
        /// Marks that a result has arrived before anything else. A GradeV3 result comes back
        /// through the static item model. If the static item model is missing, the method logs and
        /// returns without calling base. After a recreation it waits for the load to finish, then
        /// takes the staged order model, sets the item's quantity to the grade group's calculated
        /// total and starts a GradeV3 recalculation. A GradeV2 result arrives as a JSON extra.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            _retornouDaEdicaoDaGrade = true;

            if (requestCode == (int)RequestCode.GRADE)
            {
                if (_produto.VersaoGrade == VersaoGrade.GradeV3)
                {
                    if (EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela == null)
                    {
                        DevLogGateway.LogarErro(new Exception("ModeloItemPedidoGrades esta nulo ao retornar da EdicaoGradeV3Activity"));
                        return;
                    }

                    if (_precisouRecriarATela)
                    {
                        await _carregouModelo.Task;
                    }

                    _precisouRecriarATela = false;
                    // The next load of this instance gets a fresh completion source.
                    _carregouModelo = new TaskCompletionSource<bool>();

                    _modeloPedido = EdicaoItemPedidoApresentar.ModeloPedidoCarregamento;
                    // The record copy keeps the item returned by the grade screen and replaces
                    // only its quantity with the total recalculated from the order model for its
                    // grade group.
                    _modeloItemPedido = EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela with
                    {
                        Quantidade = new Quantidade(_modeloPedido.QuantidadeCalculada(EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela.GrupoGrade), VersaoGrade.GradeV3)
                    };

                    CampoAlterado(CamposEnum.QuantidadeGradeV3);
                    ConfigurarAvisoDeEstoque();
                    return;
                }

                if (data != null)
                {
                    var dicionarioGradeQuantidade = data.GetStringExtra(DicionarioGradeQuantidade);
                    RecuperarQuantidadeDaGrade(dicionarioGradeQuantidade);
                }
            }

            // A quantity picked on the suggestion screen is written into the quantity fields, and
            // the watcher starts the recalculation.
            if (PoliticaSugestoesActivity.UsuarioSelecionouQuantidadeSugerivel(requestCode, resultCode, data))
            {
                AtualizarQuantidadeSelecionadaNaSugestao(PoliticaSugestoesActivity.ObterQuantidadeSugerivelSelecionadaPeloUsuario(this, data));
            }

            ConfigurarAvisoDeEstoque();

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// A null string does nothing. Otherwise the JSON dictionary becomes grade quantities,
        /// which go through CampoAlterado as a GradeV2 change.
        /// </summary>
        private void RecuperarQuantidadeDaGrade(string dicionarioGradeQuantidade)
        {
            if (dicionarioGradeQuantidade == default)
            {
                return;
            }

            var quantidades = JsonConvert
                .DeserializeObject<Dictionary<string, decimal>>(dicionarioGradeQuantidade)
                .ConverterParaQuantidadeGrade();

            CampoAlterado(CamposEnum.QuantidadeGradeV2, quantidades);
        }

        /// <summary>
        /// From the order summary, saves the whole converted order and its items in one
        /// transaction. From the catalog, nothing is written: the converted item goes back
        /// serialized in a new intent with the product ID, the order model is stored in
        /// CatalogoProdutos.ModeloPedidoAtualizado, and the activity finishes.
        /// </summary>
        protected override void SalvarRegistro(Core.Pedidos.ItemPedido itemPedido)
        {
            AtualizarInformacoesAdicionais();

            var empresaId = Sessao.sessao.EmpresaLogada.ID;
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();

            var itemPedidoConvertido = Helper.ConverterDoModeloParaItemPedido(_modeloItemPedido, empresaId, obterUrlDaImagemDoProduto);

            if (AbriuEditarItemPedidoAPartirDoResumoDeItens())
            {
                Helper.ConverterDoModeloParaPedido(_modeloPedido, _pedido).SalvarPedidoEItensEmTransacao();
            }
            else
            {
                Intent activity = new Intent(this, GetType());
                activity.PutExtra("ItemPedidoSerialized", JsonConvert.SerializeObject(itemPedidoConvertido));
                activity.PutExtra("ProdutoID", _produto.ID);

                CatalogoProdutos.ModeloPedidoAtualizado = _modeloPedido;

                SetResult(Result.Ok, activity);
                Finish();
            }
        }

        /// <summary>
        /// The text is compared after trimming, so whitespace-only edits do not replace the models.
        /// </summary>
        private void AtualizarInformacoesAdicionais()
        {
            if (_modeloItemPedido.InformacoesAdicionais != _infoAdicionais.Text.Trim())
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarInformacoesAdicionaisDoItem(_modeloItemPedido, _infoAdicionais.Text.Trim());
            }
        }
        
        /// <summary>
        /// True when the intent carries no serialized item, which is the flow where this screen
        /// saves the order itself.
        /// </summary>
        private bool AbriuEditarItemPedidoAPartirDoResumoDeItens()
        {
            return string.IsNullOrWhiteSpace(Intent.GetStringExtra("ItemPedidoSerialized"));
        }

        /// <summary>
        /// Recomputes the order's policy discounts first, then assigns saldo flex values to the
        /// items and the order from that result.
        /// </summary>
        private IPedido AtualizarPoliticaDeDescontosESaldoFlex(IPedido pedido)
        {
            var pedidoAtualizado = _atualizarPoliticasDeDescontoDoPedido.Executar(pedido);

            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedidoAtualizado);

            return pedidoAtualizado;
        }

        /// <summary>
        /// Runs the async save as a fire-and-forget task; TaskExceptions handles its failures.
        /// </summary>
        protected override void BotaoSalvarClicado(object sender, EventArgs e)
        {
            TaskExceptions.TentarExecutar(BotaoSalvarClicadoAsync());
        }

        /// <summary>
        /// Returns at once while a save is running. It shows a progress dialog, waits for any
        /// pending recalculation, validates, saves and returns registro's ID to the caller. The
        /// finally block always closes the dialog and clears the guard, including when validation
        /// fails.
        /// </summary>
        protected async Task BotaoSalvarClicadoAsync()
        {
            if (_estaSalvandoOItem)
            {
                return;
            }

            _estaSalvandoOItem = true;
            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                null,
                Resources.GetString(Resource.String.txt_salvando),
                null,
                null,
                null);

            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }

                if (await ValidarDadosAsync())
                {
                    SalvarRegistro(registro);

                    Intent.PutExtra(ChaveParametroRegistroId, registro.ID);
                    SetResult(Result.Ok, Intent);
                    Finish();
                }
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
                _estaSalvandoOItem = false;
            }
        }

        /// <summary>
        /// Checks in order: base field validations, the seller's saldo flex, the zero-price-table
        /// block (each grade item for GradeV3, the single item otherwise), then the minimum value
        /// for the payment condition. The first failure returns false after its presenter has shown
        /// the message. A profitability block thrown anywhere inside becomes an alert and false.
        /// </summary>
        private async Task<bool> ValidarDadosAsync()
        {
            try
            {
                // The item is attached to a clone of the order for validation, so nothing is
                // written to the database.
                var itemPedidoParaValidar = ObterItemPedidoParaCalculoEValidacao();

                // The policy and saldo flex recalculation runs before the base validations,
                // because the saldo flex and minimum value checks use its result.
                var modeloPedidoConvertido = Helper.ConverterDoModeloParaPedido(_modeloPedido, _pedido);
                var pedidoAtualizado = AtualizarPoliticaDeDescontosESaldoFlex(modeloPedidoConvertido);

                if (!base.ValidarDados())
                {
                    return false;
                }

                if (!ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase.Executar(new SaldoFlexInsuficientePresenter(this), pedidoAtualizado))
                {
                    return false;
                }

                var validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase = ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory.Make();

                if (_modeloItemPedido.Quantidade.VersaoGrade == VersaoGrade.GradeV3)
                {
                    if (await DeveBloquearPrecoZeradoGradeV3(validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase))
                    {
                        return false;
                    }
                }
                else if (validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase.Executar(itemPedidoParaValidar, true))
                {
                    return false;
                }

                var validarValorMinimoPresenter = new ValidarValorMinimoPresenterShared(_modalValorMinimoPresenter);

                var validarValorMinimoNaAlteracaoDeItemUsecase = ValidarValorMinimoNaAlteracaoDeItemUsecaseFactory
                    .Make(Sessao.sessao.EmpresaLogada.ID, validarValorMinimoPresenter);

                validarValorMinimoNaAlteracaoDeItemUsecase.Executar(
                    _pedido.CondicaoPagamentoID,
                    pedidoAtualizado.Itens.Cast<IItemPedido>().ToList(),
                    itemPedidoParaValidar);

                if (validarValorMinimoPresenter.PossuiErro())
                {
                    validarValorMinimoPresenter.MostrarMensagemDeErro();
                    return false;
                }

                return true;
            }
            catch (BloqueioDeItensComRentabilidadeRuimException)
            {
                MostrarMensagemDeErroDeBloqueioPorRentabilidadeRuim();
                return false;
            }
        }

        private bool PossuiProdutosComEstoqueInsuficiente()
        {
            // True when any item of the grade group has a quantity above its own stock.
            return _modeloPedido.ItensDeGrade(_modeloItemPedido.GrupoGrade).Any(modeloItemPedido =>
                modeloItemPedido.Quantidade.QuantidadeUnica > modeloItemPedido.Estoque);
        }

        /// <summary>
        /// Stops at the first grade item whose zero-price check blocks the sale.
        /// </summary>
        private async Task<bool> DeveBloquearPrecoZeradoGradeV3(ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase)
        {
            var itensPedido = await ConverterItensGradeParaItemPedido();

            foreach (var itemPedidoParaValidar in itensPedido)
            {
                if (await validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase.ExecutarAsync(itemPedidoParaValidar, true))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts each model item of the grade group off the UI thread. It returns an empty list
        /// when the item is not GradeV3.
        /// </summary>
        private async Task<List<Core.Pedidos.ItemPedido>> ConverterItensGradeParaItemPedido()
        {
            return await AppTask.Run(() =>
            {
                if (_modeloItemPedido.Quantidade.VersaoGrade != VersaoGrade.GradeV3)
                {
                    return new List<Core.Pedidos.ItemPedido>(0);
                }

                var itens = _modeloPedido.ItensDeGrade(_modeloItemPedido.GrupoGrade).ToList();
                var itensPedido = new List<Core.Pedidos.ItemPedido>(itens.Count);

                var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();

                foreach (var modeloItemPedido in itens)
                {
                    itensPedido.Add(Helper.ConverterDoModeloParaItemPedido(_modeloPedido, modeloItemPedido, Sessao.sessao.EmpresaLogada.ID, obterUrlDaImagemDoProduto));
                }

                return itensPedido;
            });
        }

        /// <summary>
        /// Without a message, the resource text for the profitability block is shown.
        /// </summary>
        private void MostrarMensagemDeErroDeBloqueioPorRentabilidadeRuim(string mensagem = null)
        {
            TaskExceptions.TentarExecutar(
                _alertView.ExibirMensagem(
                    "Alteração não pode ser efetuada",
                    mensagem ?? Resources.GetString(Resource.String.RentabilidadeBloqueioErro),
                    "OK"));
        }

        /// <summary>
        /// The spinner listener is attached after a 500 ms delay on the main looper, so any
        /// selection callback delivered before then reaches no handler. Both buttons use the -=
        /// then += pair to stay singly subscribed.
        /// </summary>
        private void AdicionarEventos()
        {
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                _tabelaPrecoSpinner.ItemSelected -= TabelaDePrecoAlterada;
                _tabelaPrecoSpinner.ItemSelected += TabelaDePrecoAlterada;
            }, 500);

            _botaoAdicionarProduto.Click -= AdicionarProduto;
            _botaoAdicionarProduto.Click += AdicionarProduto;

            _botaoRemoverProduto.Click -= RemoverProduto;
            _botaoRemoverProduto.Click += RemoverProduto;
        }

        /// <summary>
        /// Writing the text fires the quantity watcher, which starts the recalculation.
        /// </summary>
        private void AtualizarQuantidadeSelecionadaNaSugestao(decimal quantidade)
        {
            var quantidadeFormatada = CamposDoItemDoPedido.Quantidade.Apresentar(quantidade);

            _quantidadeEditText.Text = quantidadeFormatada;
            _quantidadeDoProduto.Text = quantidadeFormatada;
        }

        /// <summary>
        /// Writes without firing the watcher, and moves the cursor to the end only when the field
        /// has focus.
        /// </summary>
        private void AtualizarQuantidadeNaTela(string quantidadeFormatada)
        {
            if (DeveAtualizarCampoQuantidadeComNovoTextoFormatado())
            {
                _quantidadeEditText.AlterarTextoSemDispararEvento(quantidadeFormatada, _watchersCampos[_quantidadeEditText]);

                if (_quantidadeEditText.HasFocus)
                {
                    _quantidadeEditText.SetSelection(_quantidadeEditText.Text.Length);
                }
            }
        }

        /// <summary>
        /// Rewrites the field when the text starts with "," (for example ",5"), does not parse, or
        /// differs from the model's calculated quantity. For example, typed "3" with a model
        /// quantity of 3 leaves the text as typed. Blank text counts as 0.
        /// </summary>
        private bool DeveAtualizarCampoQuantidadeComNovoTextoFormatado()
        {
            var textoCampoQuantidade = _quantidadeEditText.Text;

            if (textoCampoQuantidade.StartsWith(","))
            {
                return true;
            }
            else
            {
                return !decimal.TryParse(string.IsNullOrEmpty(textoCampoQuantidade) ? "0" : textoCampoQuantidade, out var decimalValue)
                    || decimalValue != _modeloPedido.QuantidadeCalculadaDoItem(_modeloItemPedido);
            }
        }

        /// <summary>
        /// Posted to the progress bar's thread, and skipped when the visibility is already the
        /// requested one.
        /// </summary>
        private void AlterarVisibilidadeDoProgressBarCalculos(ViewStates visibilidade)
        {
            _progressBarCalculos.Post(() =>
            {
                if (_progressBarCalculos.Visibility == visibilidade)
                {
                    return;
                }

                _progressBarCalculos.Visibility = visibilidade;
            });
        }

        private void TabelaDePrecoAlterada(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CampoAlterado(CamposEnum.PrecoTabela);
        }

        /// <summary>
        /// Steps the quantity up according to the product multiple, starting from the quantity
        /// label rather than the edit field. Writing the edit field fires its watcher.
        /// </summary>
        private void AdicionarProduto(object sender, EventArgs e)
        {
            var novaQuantidade = Core.Pedidos.CatalogoProdutos.IncrementarQuantidadeDoProduto.Executar(ObterQuantidadeDoTextoProduto(), _modeloItemPedido.ProdutoMultiplo);

            _quantidadeEditText.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
            _quantidadeDoProduto.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
        }

        private void RemoverProduto(object sender, EventArgs e)
        {
            // Steps the quantity down according to the product multiple, from the same label.
            var novaQuantidade = Core.Pedidos.CatalogoProdutos.DecrementarQuantidadeDoProduto.Executar(ObterQuantidadeDoTextoProduto(), _modeloItemPedido.ProdutoMultiplo);

            _quantidadeEditText.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
            _quantidadeDoProduto.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
        }

        /// <summary>
        /// Blank or unparsable text gives 0.
        /// </summary>
        private decimal ObterQuantidadeDoCampo()
        {
            if (string.IsNullOrWhiteSpace(_quantidadeEditText.Text))
            {
                return 0;
            }

            if (decimal.TryParse(_quantidadeEditText.Text, out decimal quantidade))
            {
                return quantidade;
            }

            return 0;
        }

        /// <summary>
        /// Reads the quantity label with the same rules: blank or unparsable text gives 0.
        /// </summary>
        private decimal ObterQuantidadeDoTextoProduto()
        {
            if (string.IsNullOrWhiteSpace(_quantidadeDoProduto.Text))
            {
                return 0;
            }

            if (decimal.TryParse(_quantidadeDoProduto.Text, out decimal quantidade))
            {
                return quantidade;
            }

            return 0;
        }

        /// <summary>
        /// Runs on a thread-pool thread through AtualizarDadosDoItem. It only reads the models and
        /// computes values and hex colours into a DadosEdicaoItemPedido, leaving view writes to
        /// AtualizarTela. Any exception is logged, and the partly filled object is returned.
        /// </summary>
        private async Task<DadosEdicaoItemPedido> ObterDadosAtualizadosDoItem()
        {
            var dados = new DadosEdicaoItemPedido();
            
            try
            {
                dados.QuantidadeFormatada = _modeloPedido.QuantidadeFormatadaDoItem(_modeloItemPedido);
                dados.Unidade = _produto.Unidade;
                dados.SubtotalItemPedidoFormatado = _edicaoItemPedidoViewModel.LabelSubtotalDoItem;

                dados.PesoBrutoTotal = _modeloPedido.PesoBrutoTotalDoItem(_modeloItemPedido);
                // Weight figures appear only when the product has a gross weight and the item's
                // total is above zero.
                dados.DeveMostrarPesoBruto = _produto.PesoBruto != null && dados.PesoBrutoTotal != null && dados.PesoBrutoTotal > 0;

                dados.VisibilidadeTotalPesoBrutoPedido = false;
                dados.VisibilidadePainelPesoMedioPorKilo = false;

                if (dados.DeveMostrarPesoBruto)
                {
                    dados.VisibilidadeTotalPesoBrutoPedido = true;
                    dados.VisibilidadePainelPesoMedioPorKilo = true;
                    dados.PesoBrutoTotalFormatado = _modeloPedido.PesoBrutoTotalFormatadoDoItem(_modeloItemPedido);
                    dados.CampoPrecoMedioPorKiloFormatado = _modeloPedido.PrecoMedioPorQuiloFormatadoComMoedaDoItem(_modeloItemPedido);
                }

                dados.VisibilidadeQuantidadeProdutosEstoque = false;

                if (_representada.ControlarEstoque)
                {
                    dados.CorQuantidadeProdutosEstoque = this.ObterCorHex(Resource.Color.cal_text_success);
                    dados.CorQuantidadeDoProduto = this.ObterCorHex(Android.Resource.Color.Black);
                    // The stock is read again on every refresh, so the colour follows the current
                    // balance.
                    _saldoEstoqueAjustado = await _obterEstoqueTotalDoProdutoUseCase.ExecutarAsync(_produto);

                    // Red when the adjusted stock is below the calculated quantity. For example,
                    // stock 4.00 with quantity 6 turns both labels red.
                    if (_saldoEstoqueAjustado < _modeloPedido.QuantidadeCalculadaDoItem(_modeloItemPedido))
                    {
                        dados.CorQuantidadeProdutosEstoque = this.ObterCorHex(Resource.Color.vermelho);
                        dados.CorQuantidadeDoProduto = this.ObterCorHex(Resource.Color.vermelho);
                    }

                    dados.VisibilidadeQuantidadeProdutosEstoque = true;
                    dados.QuantidadeProdutosEstoqueFormatado = $"{Resources.GetString(Resource.String.txt_estoque)} {this._saldoEstoqueAjustado.ToString("N2")}";
                }

                dados.SaldoFlex = _modeloPedido.SaldoFlexDoItem(_modeloItemPedido);
                dados.SaldoFlexFormatado = _modeloPedido.SaldoFlexFormatadoDoItem(_modeloItemPedido);

                dados.PrecoLiquidoFormatadoComMoeda = _modeloPedido.PrecoLiquidoFormatadoComMoedaDoItem(_modeloItemPedido);
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException("Falha ao obter dados atualizados do item na edição do item do pedido.", exception));
            }

            return dados;
        }

        private Core.Pedidos.ItemPedido ObterItemPedidoParaCalculoEValidacao()
        {
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
            // Converts the current model item, then lets a clone of the order update it for
            // validation without saving anything.
            var itemPedidoParaValidar = Helper.ConverterDoModeloParaItemPedido(_modeloItemPedido, Sessao.sessao.EmpresaLogada.ID, obterUrlDaImagemDoProduto);
            ((Core.Pedidos.Pedido)_pedido.Clone()).AtualizarItemParaValidacaoSemGravarNoBancoDeDados(itemPedidoParaValidar);
            return itemPedidoParaValidar;
        }

        private async Task ApresentarDialogDetalhesSaldoFlexAsync()
        {
            // A generated order shows the order breakdown dialog; otherwise the quote breakdown is
            // shown.
            if (_pedido.Gerado)
            {
                await ApresentarDialogDetalhesSaldoFlexPedidoAsync();
                return;
            }

            await ApresentarDialogDetalhesSaldoFlexOrcamentoAsync();
        }

        private async Task ApresentarDialogDetalhesSaldoFlexPedidoAsync()
        {
            // The details are computed off the UI thread. The dialog is skipped when the activity
            // is no longer at least Started once they are ready, for example after the user left
            // the screen.
            var viewState = await Task.Run(() => ObterDetalhesSaldoFlexPedidoUseCase.Executar(_modeloPedido, _modeloItemPedido));

            if (!Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))
            {
                return;
            }

            DialogDetalhesSaldoFlexPedido.Make(viewState).Show(SupportFragmentManager, null);
        }

        private async Task ApresentarDialogDetalhesSaldoFlexOrcamentoAsync()
        {
            // The quote breakdown follows the same pattern: computed in the background, shown only
            // while the activity is at least Started.
            var viewState = await Task.Run(() => ObterDetalhesSaldoFlexItemOrcamentoUseCase.Executar(_modeloPedido, _modeloItemPedido));

            if (!Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))
            {
                return;
            }

            DialogDetalhesSaldoFlexOrcamento.Make(viewState).Show(SupportFragmentManager, null);
        }

        /// <summary>
        /// Runs on the UI thread with values computed in the background, and applies them to the
        /// footer, quantity, grade list, weight and stock views.
        /// </summary>
        private void AtualizarTela(DadosEdicaoItemPedido dados)
        {
            _quantidadeDoProduto.Text = dados.QuantidadeFormatada;
            AtualizarQuantidadeNaTela(dados.QuantidadeFormatadaParaInput);
            _quantidadeGrade.Text = dados.QuantidadeFormatada + " " + dados.Unidade;

            AtualizarQuantidadesDeItensPorGrade();

            _subTotalItemPedido.Text = dados.SubtotalItemPedidoFormatado;

            if (_temAcessoAoRecursoDeSaldoFlex)
            {
                // This layout exists only in the saldo flex footer.
                _layoutPesoBrutoSaldoFlex.Visibility = dados.VisibilidadeTotalPesoBrutoPedido.ToViewState();
            }

            // The saldo flex views are loaded only by CarregarLayoutSaldoFlex, hence the null
            // checks.
            if (_saldoFlex != null)
            {
                _saldoFlex.Text = dados.SaldoFlexFormatado;
            }

            if (_indicadorSaldoFlex != null)
            {
                _indicadorSaldoFlex.SupportImageTintList = ObterCorDoSaldoFlexUseCase.ObterColorStateList(this, dados.SaldoFlex);
            }

            _painelPrecoMedioPorKilo.Visibility = dados.VisibilidadePainelPesoMedioPorKilo.ToViewState();

            if (dados.DeveMostrarPesoBruto)
            {
                _totalPesoBrutoPedido.Text = dados.PesoBrutoTotalFormatado;
                _campoPrecoMedioPorKilo.Text = dados.CampoPrecoMedioPorKiloFormatado;
            }

            _quantidadeProdutosEstoque.Visibility = dados.VisibilidadeQuantidadeProdutosEstoque.ToViewState();

            if (_representada.ControlarEstoque)
            {
                // Colours arrive as hex strings from ObterCorHex and are parsed back here.
                _quantidadeProdutosEstoque.SetTextColor(Color.ParseColor(dados.CorQuantidadeProdutosEstoque));
                _quantidadeDoProduto.SetTextColor(Color.ParseColor(dados.CorQuantidadeDoProduto));
                _quantidadeProdutosEstoque.Text = dados.QuantidadeProdutosEstoqueFormatado;
            }

            AtualizaPrecoFinalDoProduto();
        }

        /// <summary>
        /// GradeV3 hides the single final price. Other versions show the model's formatted net
        /// price with currency.
        /// </summary>
        private void AtualizaPrecoFinalDoProduto()
        {
            if (_modeloItemPedido.Quantidade.VersaoGrade != VersaoGrade.GradeV3)
            {
                _precoFinalDoProduto.Text = _modeloItemPedido.PrecoLiquidoFormatadoComMoeda;
                _precoFinalDoProduto.Visibility = ViewStates.Visible;
                return;
            }

            _precoFinalDoProduto.Visibility = ViewStates.Gone;
        }

        private decimal ObterPrecoDaTabelaDePrecoSelecionada(List<ITabelaPreco> tabelaPrecos, Produto produto)
        {
            // Indexes _tabelasPreco with the spinner position, which relies on the adapter having
            // been built from that same list.
            return tabelaPrecos[_tabelaPrecoSpinner.SelectedItemPosition].BuscarPrecoProduto(produto);
        }

        private void AtualizarListaDeDescontosEAcrescimosInformados(List<decimal> descontosEAcrescimosDoVendedor)
        {
            // Clears and refills the given list in place, discounts first, then surcharges.
            descontosEAcrescimosDoVendedor.Clear();
            descontosEAcrescimosDoVendedor.AddRange(ObterDescontosDoVendedorDaTela());
            descontosEAcrescimosDoVendedor.AddRange(ObterAcrescimosDoVendedorDaTela());
        }

        /// <summary>
        /// Collects promotion field values (rounded from their text, blank counting as 0) and
        /// policy values from their view models. Zero and empty values are left out.
        /// </summary>
        private List<decimal> ObterDescontosDasPoliticas()
        {
            var descontosDasPoliticas = new List<decimal>();

            foreach (var campoDeDesconto in _camposDescontoDaPromocao)
            {
                var descontoDaTela = string.IsNullOrWhiteSpace(campoDeDesconto.Value.Text) ? 0 : CamposDoItemDoPedido.DescontoDePolitica.Arredondar(campoDeDesconto.Value.Text.Trim());

                if (descontoDaTela > 0)
                {
                    descontosDasPoliticas.Add(descontoDaTela);
                }
            }

            foreach (var entry in _camposDescontoDaPolitica)
            {
                if (!entry.Value.ViewModel.DescontoVazioOuZero)
                {
                    var descontoDaTela = entry.Value.ViewModel.Desconto;
                    descontosDasPoliticas.Add(descontoDaTela);
                }

            }

            return descontosDasPoliticas;
        }

        private async Task AtualizarDadosDoItem()
        {
            // The figures are computed on the thread pool. The await resumes on the calling UI
            // context, where the screen and the policy fields are updated.
            AtualizarTela(await Task.Run(async () => await ObterDadosAtualizadosDoItem()));
            AtualizaCamposDePolitica();
        }

        /// <summary>
        /// Each field is labelled from resources and masked with the configured minimum and maximum
        /// before being appended. A value is written only when it is above zero.
        /// </summary>
        private void AdicionarNovoDesconto(decimal desconto)
        {
            var campoDesconto = AdicionarCampoCadastro(_painelDescontos, Resources.GetString(Resource.String.desconto_do_vendedor));

            var configuracoesCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.DescontoDoVendedor);
            
            AplicarMascaraDecimal(CamposEnum.DescontoDoVendedor, campoDesconto, new ValidacaoDecimal
            {
                ValorMinimo = configuracoesCampo.ValorMinimo,
                ValorMaximo = configuracoesCampo.ValorMaximo
            });

            if (desconto > 0)
            {
                campoDesconto.Text = CamposDoItemDoPedido.DescontoDoVendedor.Apresentar(desconto);
            }

            _camposDesconto.Add(campoDesconto);
        }

        protected override bool PermiteExcluir(Core.Pedidos.ItemPedido itemPedido)
        {
            // Deletion is allowed only for items that belong to a saved order.
            return itemPedido.PedidoID > 0;
        }

        /// <summary>
        /// For GradeV3, every item of the same grade group is removed from the order read from the
        /// database. Other versions remove just this item.
        /// </summary>
        protected override void ExcluirRegistro(Core.Pedidos.ItemPedido itemPedido)
        {
            var itemPedidoFicaria = itemPedido;
            var pedido = Core.Pedidos.Pedido.BuscarPedidoPorID(itemPedidoFicaria.PedidoID);

            if (_modeloItemPedido.Quantidade.VersaoGrade == VersaoGrade.GradeV3)
            {
                foreach (Core.Pedidos.ItemPedido item in pedido.Itens.Where(item => item.GrupoGrades == itemPedidoFicaria.GrupoGrades))
                {
                    pedido.ExcluirItem(item);
                }

                return;
            }

            pedido.ExcluirItem(itemPedidoFicaria);
        }

        /// <summary>
        /// Once loaded, writes the grade quantities and MostrarGrades=false into this activity's
        /// own intent, so a later load from it restores grades without reopening the editor.
        /// Non-empty additional information is copied into the view model fallback.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            if (!_carregouDados)
            {
                return;
            }

            var quantidadeCamposGrades = new Dictionary<string, decimal>();

            foreach (var quantidadeGrade in _modeloItemPedido.Quantidade.QuantidadeGrade)
            {
                quantidadeCamposGrades[quantidadeGrade.GradesIDs] = quantidadeGrade.Quantidade;
            }

            Intent.PutExtra(DicionarioGradeQuantidade, JsonConvert.SerializeObject(quantidadeCamposGrades));
            Intent.PutExtra("MostrarGrades", false);

            if (!string.IsNullOrEmpty(_infoAdicionais.Text))
            {
                _edicaoItemPedidoViewModel.FallbackModel.InformacoesAdicionais = _infoAdicionais.Text;
                _edicaoItemPedidoViewModel.AtualizarFallback(_produto);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A new alert view is created on every resume.
            _alertView = AlertViewFactory.Make();
        }

        /// <summary>
        /// The minimum order value is checked against the order without this item before any
        /// confirmation. A violation shows its message and stops the deletion.
        /// </summary>
        protected override void BotaoExcluirClicado(object sender, EventArgs e)
        {
            var validarValorMinimoPresenter = new ValidarValorMinimoPresenterShared(new ModalValorMinimoPresenter(this));

            var validarValorMinimoNaExclusaoDeItemUsecase = ValidarValorMinimoNaExclusaoDeItemUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID, validarValorMinimoPresenter);

            validarValorMinimoNaExclusaoDeItemUsecase.Executar(
                _pedido.CondicaoPagamentoID,
                _pedido.Itens.Cast<IItemPedido>().ToList(),
                _modeloItemPedido.Id);

            if (validarValorMinimoPresenter.PossuiErro())
            {
                validarValorMinimoPresenter.MostrarMensagemDeErro();
                return;
            }
            else
            {
                TaskExceptions.TentarExecutar(BotaoExcluirClicadoAsync());
            }
        }

        /// <summary>
        /// The button stays disabled while the question is shown, and "Não" enables it again. After
        /// confirmation, the method waits for any pending recalculation, removes the item from the
        /// model and saves the order in a transaction off the UI thread. A failure is logged and
        /// enables the button again.
        /// </summary>
        private async Task BotaoExcluirClicadoAsync()
        {
            _botaoExcluir.Enabled = false;
            if (!await _alertView.ExibirPergunta(Resources.GetString(Resource.String.msg_excluir_item), Resources.GetString(Resource.String.simOption), "Sim", "Não", null, null))
            {
                _botaoExcluir.Enabled = true;
                return;
            }

            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                null,
                Resources.GetString(Resource.String.txt_salvando),
                null,
                null,
                null);

            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }

                await AppTask.Run(() =>
                {
                    _modeloPedido = _modeloPedido.RemoverItens(_modeloItemPedido);
                    Helper.ConverterDoModeloParaPedido(_modeloPedido, _pedido).SalvarPedidoEItensEmTransacao();
                });

                SetResult(Result.Ok, Intent);
                Finish();
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
                _botaoExcluir.Enabled = true;
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Uses the staged order model when there is one and clears that slot; otherwise it builds
        /// the model from the order and its items. The item ID comes from registro, or from
        /// RegistroID when registro.ID is 0. An existing non-GradeV3 item is reused. A GradeV3
        /// product gets an empty model item, and other items are added with quantity 0.
        /// </summary>
        private void CarregarModeloItemPedidoDoRegistro(Core.Pedidos.ItemPedido itemPedido, Core.Pedidos.Pedido pedido, Produto produto, int itemPedidoId)
        {
            if (itemPedido == null)
            {
                return;
            }

            if (EdicaoItemPedidoApresentar.ModeloPedidoCarregamento != null)
            {
                _modeloPedido = EdicaoItemPedidoApresentar.ModeloPedidoCarregamento;
                EdicaoItemPedidoApresentar.ModeloPedidoCarregamento = null;
            }
            else
            {
                var temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
                var temAcessoAoRecursoDeCasasDecimaisDoPedido = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();

                _modeloPedido = IniciarModeloPedidoUseCaseFactory.Make(Sessao.sessao.EmpresaLogada.ID)
                    .Executar(pedido, itensPedido: pedido.Itens, temAcessoAoRecursoDeSaldoFlex: _temAcessoAoRecursoDeSaldoFlex, temAcessoAoRecursoDeConfiguracaoST: temAcessoAoRecursoDeConfiguracaoSt,
                        politicaDeDescontosGateway: _politicaDeDescontosGateway, temAcessoAoBetaDeCasasDecimais: temAcessoAoRecursoDeCasasDecimaisDoPedido);
            }

            // Uses registro's ID, or the RegistroID extra when registro.ID is 0.
            var itemId = itemPedido.ID != 0 ? itemPedido.ID : itemPedidoId;

            if (_modeloPedido.ItemExisteNoPedido(itemId) && !itemPedido.UsaGradeV3())
            {
                _modeloItemPedido = _modeloPedido.Itens.FirstOrDefault(i => i.Id == itemId);
            }
            else
            {
                if (_produto.UsaGradeV3())
                {
                    CriarModeloItemPedidoVazio(itemPedido, pedido, produto);
                }
                else
                {
                    AdicionarItemAoModelo(itemPedido, pedido, produto, new Quantidade(0, _produto.VersaoGrade));
                }
            }

            // The factory lambda builds the view model from the final model pair, so this must run
            // after the item model is set.
            _edicaoItemPedidoViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, () => new EdicaoItemPedidoViewModelAndroid(
                _modeloItemPedido,
                _modeloPedido,
                EdicaoItemPedidoApresentar.CatalogoController));

            // Clears the static hand-off fields once their contents have been taken.
            EdicaoItemPedidoApresentar.LimparEstaticoEvitarVazamentoDeMemoria();
        }

        private bool DeveDuplicarItemPedido()
        {
            // Duplicating applies only in the catalog flow, and only when the intent allows
            // duplicates. A missing extra counts as not allowed.
            return !AbriuEditarItemPedidoAPartirDoResumoDeItens() && !Intent.GetBooleanExtra("NaoPermiteDuplicarItensNoPedido", true);
        }

        /// <summary>
        /// Creates a zero-quantity GradeV3 aggregate item. Its group is the catalog's when
        /// duplicating, and registro's otherwise. Seller discounts and surcharges are copied from
        /// an item of the order with that group, when one exists.
        /// </summary>
        private void CriarModeloItemPedidoVazio(Core.Pedidos.ItemPedido itemPedido, Core.Pedidos.Pedido pedido, Produto produto)
        {
            var grupoGrade = itemPedido.GrupoGrades;
            var quantidade = new Quantidade(0, itemPedido.VersaoGrade);
            var configuracaoIcmsSt = ObterConfiguracaoIcmsStModelo();
            var modeloTabelaPreco = Helper.ObterModeloTabelaPreco(_tabelaPrecoGateway, _produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, _produto.ID);
            var modeloProduto = Helper.CriarModeloProduto(produto);
            var descontosPromocao = Helper.ConverterPromocaoParaDescontoModelo(itemPedido.RegrasItemPedidoPromocao, _promocaoGateway, null);
            var descontosPolitica = Helper.ConverterPoliticasParaDescontoModelo(itemPedido.RegrasItemPedidoPolitica, _politicaDeDescontosGateway, null);
            var grupoGradeParaEdicao = DeveDuplicarItemPedido() ? _grupoGradeDoItentDoCatalogo : grupoGrade;
            var existingItem = _modeloPedido.Itens.FirstOrDefault(item => item.GrupoGrade == grupoGradeParaEdicao);

            decimal[] descontosEAcrescimosDoVendedor = { };

            if (existingItem != null)
            {
                descontosEAcrescimosDoVendedor = existingItem.DescontosEAcrescimosDoVendedor.ToArray();
            }

            _modeloItemPedido = Helper.CriarModeloItemPedidoVazio(_modeloPedido, itemPedido, modeloProduto, modeloTabelaPreco, quantidade, configuracaoIcmsSt, _temAcessoAoRecursoDeSaldoFlex,
                _temAcessoAoRecursoDeConfiguracaoSt, pedido.ClienteSuframa, descontosPromocao, descontosPolitica, grupoGradeParaEdicao, descontosEAcrescimosDoVendedor);
        }

        /// <summary>
        /// A null quantity falls back to registro's stored quantity and grade string. The method
        /// then adds or updates the item in the order model from registro's values and replaces
        /// both models.
        /// </summary>
        private void AdicionarItemAoModelo(Core.Pedidos.ItemPedido itemPedido, Core.Pedidos.Pedido pedido, Produto produto, Quantidade quantidade)
        {
            quantidade ??= Helper.ObterQuantidade(itemPedido.Quantidade, itemPedido.QuantidadeGradeString, itemPedido.VersaoGrade);
            var configuracaoIcmsSt = ObterConfiguracaoIcmsStModelo();
            var modeloTabelaPreco = Helper.ObterModeloTabelaPreco(_tabelaPrecoGateway, _produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, produto.ID);
            var modeloProduto = Helper.CriarModeloProduto(produto);
            var descontosPromocao = Helper.ConverterParaDescontoModelo(itemPedido.RegrasItemPedidoPromocao, _promocoesAtivas, _regrasAplicadas);
            var descontosPolitica = Helper.ConverterPoliticasParaDescontoModelo(itemPedido.RegrasItemPedidoPolitica, _politicaDeDescontosGateway, null);

            _modeloItemPedido = Helper.CriarModeloItemPedidoVazio(_modeloPedido, itemPedido, modeloProduto, modeloTabelaPreco, quantidade, configuracaoIcmsSt,
                _temAcessoAoRecursoDeSaldoFlex, _temAcessoAoRecursoDeConfiguracaoSt, pedido.ClienteSuframa, descontosPromocao, descontosPolitica, string.Empty, Array.Empty<decimal>());

            (_modeloPedido, _modeloItemPedido) = _modeloPedido.AdicionarOuAtualizarItem(
                itemPedido.ID,
                modeloProduto,
                itemPedido.ProdutoID,
                modeloTabelaPreco,
                itemPedido.CotacaoMoeda,
                quantidade,
                itemPedido.Descontos.ToArray(),
                descontosPromocao,
                descontosPolitica,
                itemPedido.ProdutoMoeda,
                itemPedido.PrecoFinal,
                itemPedido.ProdutoIPI,
                itemPedido.ProdutoTipoIPI,
                _temAcessoAoRecursoDeSaldoFlex,
                itemPedido.InformacoesAdicionais,
                itemPedido.Ordem,
                itemPedido.PrecoMinimo,
                _temAcessoAoRecursoDeConfiguracaoSt,
                itemPedido.ST,
                itemPedido.ProdutoGradeSnapshotID,
                itemPedido.GrupoGrades,
                _produto.Codigo,
                _produto.Nome,
                configuracaoIcmsSt,
                pedido.ClienteSuframa,
                itemPedido.CategoriaId);
        }

        private ConfiguracaoIcmsSt? ObterConfiguracaoIcmsStModelo()
        {
            // A null ICMS ST configuration gives a null model configuration.
            return _configuracaoICMSST == null ? null : _configuracaoICMSST.ConverterParaConfiguracaoIcmsStModelo();
        }

        private IConfiguracaoICMSST ObterConfiguracaoICMSST(Core.Pedidos.Pedido pedido, Core.Pedidos.ItemPedido itemPedido)
        {
            // A missing NCM ID is sent as 0.
            return ObterConfiguracaoICMSSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(itemPedido.ConfiguracaoICMSSTID,
                itemPedido.ProdutoNcmId.GetValueOrDefault(), pedido.ClienteEstado, pedido.Cliente.ExcecaoFiscalID);
        }

        private void ExibirLayoutPesoBruto()
        {
            // The saldo flex weight layout is touched only when that footer was loaded.
            _painelPrecoMedioPorKilo.Visibility = ViewStates.Visible;
            if (_temAcessoAoRecursoDeSaldoFlex)
            {
                _layoutPesoBrutoSaldoFlex.Visibility = ViewStates.Visible;
            }
        }

        private void EsconderLayoutPesoBruto()
        {
            // Hides the same views that ExibirLayoutPesoBruto shows, with the same saldo flex
            // check.
            _painelPrecoMedioPorKilo.Visibility = ViewStates.Gone;
            if (_temAcessoAoRecursoDeSaldoFlex)
            {
                _layoutPesoBrutoSaldoFlex.Visibility = ViewStates.Gone;
            }
        }

        private bool ModeloItemPedidoPossuiPesoBruto()
        {
            // A null total weight counts as no weight.
            return _modeloItemPedido.PesoBrutoTotal != null && _modeloItemPedido.PesoBrutoTotal > 0;
        }

        /// <summary>
        /// Returns every promotion field with its screen value, plus a flag that is true when any
        /// value differs from the model's applied discount. Blank text counts as 0. For example,
        /// model 5 and screen "7" set the flag and list the rule at 7.
        /// </summary>
        private (bool teveAlteracao, List<Desconto> descontoDePromocaoAtualizado) ObterDescontoPromocaoDaTelaSeAlterado()
        {
            var listaDeDescontos = new List<Desconto>();
            var descontoAlterado = false;

            foreach (var campoDeDesconto in _camposDescontoDaPromocao)
            {
                var descontoPromocao = _modeloItemPedido.DescontosDePromocao.FirstOrDefault(descontoDaPromocao => descontoDaPromocao.RegraId == campoDeDesconto.Key);
                var valorDoDescontoNaTela = string.IsNullOrWhiteSpace(campoDeDesconto.Value.Text) ? 0 : CamposDoItemDoPedido.DescontoDePromocao.Arredondar(campoDeDesconto.Value.Text.Trim());

                if (!descontoAlterado)
                {
                    descontoAlterado = valorDoDescontoNaTela != descontoPromocao.DescontoAplicado;
                }

                descontoPromocao = descontoPromocao.AlterarDescontoAplicado(valorDoDescontoNaTela);
                listaDeDescontos.Add(descontoPromocao);
            }

            return (descontoAlterado, listaDeDescontos);
        }

        /// <summary>
        /// Policy counterpart. A field whose rule is no longer in the model returns a default
        /// Desconto with RegraId 0 and is left out.
        /// </summary>
        private (bool teveAlteracao, List<Desconto> descontoDePoliticaAtualizado) ObterDescontoPoliticasDaTelaSeAlterado()
        {
            var listaDeDescontos = new List<Desconto>();
            var descontoAlterado = false;

            foreach (var campoDeDesconto in _camposDescontoDaPolitica)
            {
                // The field key is rule ID, underscore, product ID, as CriarCamposDeDescontoDaPolitica
                // builds it.
                var descontoPolitica = _modeloItemPedido.DescontosDePolitica.FirstOrDefault(descontoDePolitica => campoDeDesconto.Key == descontoDePolitica.RegraId + "_" + _produto.ID);
                if (descontoPolitica.RegraId != default)
                {
                    var valorDoDescontoNaTela = campoDeDesconto.Value.ViewModel.Desconto;

                    if (!descontoAlterado)
                    {
                        descontoAlterado = valorDoDescontoNaTela != descontoPolitica.DescontoAplicado;
                    }

                    descontoPolitica = descontoPolitica.AlterarDescontoAplicado(valorDoDescontoNaTela);
                    listaDeDescontos.Add(descontoPolitica);
                }
            }

            return (descontoAlterado, listaDeDescontos);
        }

        /// <summary>
        /// Every surcharge field value is returned as given by the surcharge view.
        /// </summary>
        private List<decimal> ObterAcrescimosDoVendedorDaTela()
        {
            var acrescimosDoVendedorDaTela = new List<decimal>();

            foreach (var acrescimoDoVendedor in _acrescimoDoVendedorView.ObterTodosOsCampos())
            {
                acrescimosDoVendedorDaTela.Add(acrescimoDoVendedor);
            }

            return acrescimosDoVendedorDaTela;
        }

        /// <summary>
        /// Blank and zero fields are dropped. For example, "5", "" and "0" give [5].
        /// </summary>
        private List<decimal> ObterDescontosDoVendedorDaTela()
        {
            var descontosDaTela = new List<decimal>();

            foreach (var campoDeDesconto in _camposDesconto)
            {
                var descontoDaTela = string.IsNullOrWhiteSpace(campoDeDesconto.Text) ? 0 : CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(campoDeDesconto.Text.Trim());

                if (descontoDaTela > 0)
                {
                    descontosDaTela.Add(descontoDaTela);
                }
            }

            return descontosDaTela;
        }

        private void AtualizarQuantidadesDeItensPorGrade()
        {
            // GradeV3 lists the group's items; other versions list the GradeV2 quantities.
            if (_modeloItemPedido.Quantidade.VersaoGrade == VersaoGrade.GradeV3)
            {
                AtualizarQuantidadeGradeV3();
                return;
            }

            AtualizarQuantidadeGradeV2();
        }

        /// <summary>
        /// Rebuilds the list on each call with at most five items. For example, eight grade items
        /// show five rows plus "ver mais", which opens the full list through static fields set on
        /// that activity.
        /// </summary>
        private void AtualizarQuantidadeGradeV3()
        {
            _painelListaGrades.RemoveAllViews();

            var itensDaTabela = _modeloPedido.ItensDeGrade(_modeloItemPedido.GrupoGrade);
            var quantidadeTotal = itensDaTabela.Count;
            var quantidadeDeItensVisiveis = Math.Min(quantidadeTotal, QuantidadeMaximaDeItensDeGrade);

            if (DeveExibirBotaoVerMaisDosItensDeGrade(quantidadeTotal, quantidadeDeItensVisiveis))
            {
                _botaoPainelGradeVerMais.Visibility = ViewStates.Visible;

                // The handler reads the models when tapped, so it always passes the current item
                // and grade list.
                _eventoBotaoVermais ??= (_, _) =>
                {
                    var intent = new Intent(this, typeof(ItensDeGradeAdicionadosActivity));
                    ItensDeGradeAdicionadosActivity.ModeloItemPedidoAgregador = _modeloItemPedido;
                    ItensDeGradeAdicionadosActivity.ModeloItensPedido = _modeloPedido.ItensDeGrade(_modeloItemPedido.GrupoGrade).ToList();

                    StartActivity(intent);
                };

                _botaoPainelGradeVerMais.Click -= _eventoBotaoVermais;
                _botaoPainelGradeVerMais.Click += _eventoBotaoVermais;
            }
            else
            {
                _botaoPainelGradeVerMais.Visibility = ViewStates.Gone;
            }

            for (var i = 0; i < quantidadeDeItensVisiveis; i++)
            {
                var modeloItemPedido = itensDaTabela[i];
                var itemView = CriarItemGradeV3(modeloItemPedido);
                _painelListaGrades.AddView(itemView);
            }
        }

        private static bool DeveExibirBotaoVerMaisDosItensDeGrade(int quantidadeTotal, int quantidadeDeItensVisiveis)
        {
            return quantidadeTotal > quantidadeDeItensVisiveis;
        }

        /// <summary>
        /// Each row shows name, net price and quantity. A rentability icon is added only when the
        /// product has specific prices.
        /// </summary>
        private View CriarItemGradeV3(ModeloItemPedido modeloItemPedido)
        {
            var itemView = LayoutInflater.Inflate(Resource.Layout.itens_de_grade_item_v3, _painelListaGrades, false);

            var textViewNomeProduto = itemView.FindViewById<TextView>(Resource.Id.textViewNome);
            textViewNomeProduto.Text = modeloItemPedido.ProdutoNome;

            var textViewPrecoProduto = itemView.FindViewById<TextView>(Resource.Id.textViewPreco);
            textViewPrecoProduto.Text = modeloItemPedido.PrecoLiquidoFormatadoComMoeda;

            var textViewQuantidadeProduto = itemView.FindViewById<TextView>(Resource.Id.textViewQuantidade);
            textViewQuantidadeProduto.Text = modeloItemPedido.QuantidadeFormatada;

            if (_produto.PrecosEspecificos)
            {
                var rentabilidadeIcone = itemView.FindViewById<ImageView>(Resource.Id.imageViewRentabilidade);

                var iconeRentabilidade = modeloItemPedido.Rentabilidade.ObterIconeRentabilidade();
                rentabilidadeIcone.SetImageResource(iconeRentabilidade);

                rentabilidadeIcone.Visibility = ViewStates.Visible;
            }

            return itemView;
        }

        /// <summary>
        /// Lists only grades with a positive quantity. Names come from GradesKey with commas
        /// replaced by bullets, so "A,B" reads "A • B".
        /// </summary>
        private void AtualizarQuantidadeGradeV2()
        {
            var quantidadesGrades = _modeloItemPedido.Quantidade.QuantidadeGrade;
            _painelListaGrades.RemoveAllViews();

            if (quantidadesGrades.Length == 0)
            {
                return;
            }

            for (var i = 0; i < quantidadesGrades.Length; i++)
            {
                var quantidadeGrade = quantidadesGrades[i];

                if (quantidadeGrade.Quantidade <= 0)
                {
                    continue;
                }

                var gradesKey = new GradesKey(quantidadeGrade.GradesIDs, _grades);

                var descricaoGrade = gradesKey.NomeExtenso().Replace(",", " • ");

                var quantidadeFormatada = CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeGrade.Quantidade);

                View itemView = CriarItemGradeV2(descricaoGrade, quantidadeFormatada);
                _painelListaGrades.AddView(itemView);
            }
        }

        /// <summary>
        /// GradeV2 rows reuse the GradeV3 row layout with the price hidden.
        /// </summary>
        private View CriarItemGradeV2(string nome, string quantidadeFormatada)
        {
            var itemView = LayoutInflater.Inflate(Resource.Layout.itens_de_grade_item_v3, _painelListaGrades, false);

            var textViewNomeProduto = itemView.FindViewById<TextView>(Resource.Id.textViewNome);
            textViewNomeProduto.Text = nome;

            var textViewPrecoProduto = itemView.FindViewById<TextView>(Resource.Id.textViewPreco);
            textViewPrecoProduto.Visibility = ViewStates.Gone;

            var textViewQuantidadeProduto = itemView.FindViewById<TextView>(Resource.Id.textViewQuantidade);
            textViewQuantidadeProduto.Text = quantidadeFormatada;

            return itemView;
        }

        /// <summary>
        /// Creates a watcher that reports to CampoAlterado and stores it per field, replacing any
        /// previous one. It then attaches the watcher and replaces the field's validation list in
        /// ValidacoesEditText.
        /// </summary>
        public void AplicarMascaraDecimal(CamposEnum campo, EditText editText, params IValidacaoCampo[] validacoes)
        {
            var watcher = new CampoDecimal(campo, editText, this, CampoAlterado);
            _watchersCampos[editText] = watcher;

            editText.AplicarMascaraDecimal(watcher);
            ValidacoesEditText[editText] = validacoes.ToList();
        }

        /// <summary>
        /// One-argument entry point used by the watchers, with no grade quantities.
        /// </summary>
        public void CampoAlterado(CamposEnum campo)
        {
            CampoAlterado(campo, null);
        }

        /// <summary>
        /// Ignores changes until loaded. It cancels the previous pending source, creates a new one
        /// and shows progress. The work goes to the Throttle extension with _ctsCampos by reference
        /// and later runs CampoAlteradoAsync on the UI thread. The grade quantities are captured
        /// for that later run.
        /// </summary>
        private void CampoAlterado(CamposEnum campo, QuantidadeGrade[] quantidadesGrades = null)
        {
            if (!_carregouDados)
            {
                return;
            }

            _tcsThrottle?.TrySetCanceled();
            _tcsThrottle = new TaskCompletionSource<object>();

            AlterarVisibilidadeDoProgressBarCalculos(ViewStates.Visible);
            this.Throttle(ref _ctsCampos, () =>
            {
                RunOnUiThread(() =>
                {
                    TaskExceptions.TentarExecutar(CampoAlteradoAsync(campo, quantidadesGrades));
                });
            });
        }

        /// <summary>
        /// Runs the handler that matches the field, then pushes the models into the view model,
        /// refreshes the screen, hides progress and resolves the pending source, so waiting actions
        /// continue.
        /// </summary>
        private async Task CampoAlteradoAsync(CamposEnum campo, QuantidadeGrade[] quantidadesGrades = null)
        {
            if (campo == CamposEnum.Quantidade)
            {
                await CampoAlteradoFoiQuantidadeAsync();
            }

            if (campo == CamposEnum.QuantidadeGradeV2)
            {
                await CampoAlteradoFoiQuantidadeGradeV2Async(quantidadesGrades);
            }

            if (campo == CamposEnum.QuantidadeGradeV3)
            {
                await CampoAlteradoFoiQuantidadeGradeV3Async();
            }

            if (campo == CamposEnum.PrecoLiquido)
            {
                await CampoAlteradoFoiPrecoLiquidoAsync();
            }

            if (campo == CamposEnum.DescontoDoVendedor)
            {
                await CampoAlteradoFoiDescontosDoVendedorAsync();
            }

            if (campo == CamposEnum.St)
            {
                CampoAlteradoFoiSt();
            }

            if (campo == CamposEnum.DescontoDePolitica)
            {
                await CampoAlteradoFoiDescontosDePoliticaAsync();
            }

            if (campo == CamposEnum.DescontoDePromocao)
            {
                await CampoAlteradoFoiDescontosDePromocaoAsync();
            }

            if (campo == CamposEnum.PrecoTabela)
            {
                await CampoAlteradoFoiTabelaDePrecoAsync();
            }

            if (campo == CamposEnum.CotacaoMoeda)
            {
                CampoAlteradoFoiCotacao();
            }

            _edicaoItemPedidoViewModel.AtualizarFallback(_produto);
            _edicaoItemPedidoViewModel.AtualizarInstanciaDoModelo(_modeloPedido, _modeloItemPedido);

            await AtualizarDadosDoItem();
            AlterarVisibilidadeDoProgressBarCalculos(ViewStates.Gone);
            _tcsThrottle.TrySetResult(null);
        }

        /// <summary>
        /// A new item is added to the order on its first quantity change; otherwise only the
        /// quantity changes. The net price is then rewritten without firing its watcher, followed
        /// by ST, profitability, suggestions and the stock warning.
        /// </summary>
        private async Task CampoAlteradoFoiQuantidadeAsync()
        {
            var quantidade = new Quantidade(ObterQuantidadeDoCampo());

            _edicaoItemPedidoViewModel.FallbackModel.Quantidade = quantidade.QuantidadeUnica;

            if (!_modeloPedido.ItemExisteNoPedido(_modeloItemPedido.Id))
            {
                AdicionarItemAoModelo(registro, _pedido, _produto, quantidade);
            }
            else
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarQuantidadeDoItem(_modeloItemPedido.Id, quantidade);
            }

            var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
            _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

            AtualizarCampoSt();

            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();

            ConfigurarAvisoDeEstoque();
        }

        /// <summary>
        /// GradeV2 quantities follow the same add-or-update rule as a single quantity, keeping the
        /// item's grade version.
        /// </summary>
        private async Task CampoAlteradoFoiQuantidadeGradeV2Async(QuantidadeGrade[] quantidadesGrades)
        {
            var quantidade = new Quantidade(quantidadesGrades, _modeloItemPedido.Quantidade.VersaoGrade);

            _edicaoItemPedidoViewModel.FallbackModel.Quantidade = quantidade.QuantidadeUnica;

            if (!_modeloPedido.ItemExisteNoPedido(_modeloItemPedido.Id))
            {
                AdicionarItemAoModelo(registro, _pedido, _produto, quantidade);
            }
            else
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarQuantidadeDoItem(_modeloItemPedido.Id, quantidade);
            }

            var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
            _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();
        }

        /// <summary>
        /// OnActivityResult has already applied the new item model, so this only clears the static
        /// hand-off and refreshes the dependent fields.
        /// </summary>
        private async Task CampoAlteradoFoiQuantidadeGradeV3Async()
        {
            EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela = null;

            var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
            _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

            AtualizarCampoSt();
            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();
        }

        /// <summary>
        /// Typing a net price clears every seller discount and surcharge field without firing their
        /// watchers. The typed price, rounded, with blank counting as 0, becomes the item's final
        /// price.
        /// </summary>
        private async Task CampoAlteradoFoiPrecoLiquidoAsync()
        {
            _camposDesconto.ForEach(c => c.AlterarTextoSemDispararEvento(string.Empty, _watchersCampos[c]));
            _acrescimoDoVendedorView.ZerarCampos(_watchersCampos);

            var precoFinalInformado = string.IsNullOrWhiteSpace(_precoLiquido.Text) ? 0 : CamposDoItemDoPedido.PrecoLiquido.Arredondar(_precoLiquido.Text.Trim());
            _edicaoItemPedidoViewModel.FallbackModel.PrecoFinal = precoFinalInformado;
            (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarPrecoFinalDoItem(_modeloItemPedido, precoFinalInformado);

            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();
        }

        /// <summary>
        /// Keeps one empty discount field and one free surcharge field available, then rebuilds the
        /// seller list from the screen. The model receives a copy as an array, while the fallback
        /// keeps the list instance.
        /// </summary>
        private async Task CampoAlteradoFoiDescontosDoVendedorAsync()
        {
            var vaziosExistem = _camposDesconto.Any(c => string.IsNullOrWhiteSpace(c.Text));

            if (_descontosDinamicos && !vaziosExistem)
            {
                AdicionarNovoDesconto(0);
            }

            if (_permiteAdicionarAcrescimo)
            {
                _acrescimoDoVendedorView.AdicionarCampoDeAcrescimoSeNaoExistirAlgumLivre();
            }
            
            _descontosEAcrescimosDoVendedor.Clear();
            _descontosEAcrescimosDoVendedor.AddRange(ObterDescontosDoVendedorDaTela());
            _descontosEAcrescimosDoVendedor.AddRange(ObterAcrescimosDoVendedorDaTela());
            _edicaoItemPedidoViewModel.FallbackModel.DescontosEAcrescimosDoVendedor = _descontosEAcrescimosDoVendedor;
            (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarDescontosDoVendedorDoItem(_modeloItemPedido, _descontosEAcrescimosDoVendedor.ToArray());

            var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
            _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

            AtualizarCampoSt();
            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();
        }

        /// <summary>
        /// Blank text leaves aliquotaSt at 0, the value TryParse gives when it fails, so clearing
        /// the field sets ST to 0. Unparsable text that is not blank leaves the model unchanged
        /// while the fallback receives 0.
        /// </summary>
        private void CampoAlteradoFoiSt()
        {
            var textoDoCampo = _campoSt.Text ?? "";
            if (decimal.TryParse(textoDoCampo, out var aliquotaSt) || string.IsNullOrWhiteSpace(textoDoCampo))
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarAliquotaSTDoItem(_modeloItemPedido, aliquotaSt);
            }

            _edicaoItemPedidoViewModel.FallbackModel.AliquotaST = aliquotaSt;
        }

        /// <summary>
        /// The model and the dependent fields change only when a policy value differs from the
        /// model.
        /// </summary>
        private async Task CampoAlteradoFoiDescontosDePoliticaAsync()
        {
            var (descontoFoiAlterado, descontoDePoliticaAtualizado) = ObterDescontoPoliticasDaTelaSeAlterado();

            if (descontoFoiAlterado)
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarDescontosDePoliticaDoItem(_modeloItemPedido, descontoDePoliticaAtualizado.ToArray());

                var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
                _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

                DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

                await ApresentarSugestoesConformePolitica();
            }
        }

        /// <summary>
        /// Promotion counterpart: nothing is recalculated unless a value differs from the model.
        /// </summary>
        private async Task CampoAlteradoFoiDescontosDePromocaoAsync()
        {
            var (descontoFoiAlterado, descontoDePromocaoAtualizado) = ObterDescontoPromocaoDaTelaSeAlterado();

            if (descontoFoiAlterado)
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarDescontosDePromocaoDoItem(_modeloItemPedido, descontoDePromocaoAtualizado.ToArray());

                var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
                _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

                DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

                await ApresentarSugestoesConformePolitica();
            }
        }

        /// <summary>
        /// A new non-GradeV3 item not yet in the order is ignored. GradeV3 builds the table model
        /// from the selected table object, and other versions from its ID. The chosen table and its
        /// price go into the fallback.
        /// </summary>
        private async Task CampoAlteradoFoiTabelaDePrecoAsync()
        {
            var tabelaSelecionada = _tabelasPreco[_tabelaPrecoSpinner.SelectedItemPosition] as TabelaPreco;

            if (!_modeloPedido.ItemExisteNoPedido(_modeloItemPedido.Id) &&
                _modeloItemPedido.VersaoGrade != VersaoGrade.GradeV3)
            {
                return;
            }

            var modeloTabelaPreco = _modeloItemPedido.VersaoGrade == VersaoGrade.GradeV3
                ? Helper.ObterModeloTabelaPreco(_produtoTabelaPrecoGateway, tabelaSelecionada, _produto.ID)
                : Helper.ObterModeloTabelaPreco(_tabelaPrecoGateway, _produtoTabelaPrecoGateway, tabelaSelecionada.ID, _produto.ID);

            (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarPrecoTabelaDoItem(_modeloItemPedido, modeloTabelaPreco);

            _edicaoItemPedidoViewModel.FallbackModel.TabelaPrecoId = _modeloItemPedido.TabelaPrecoId;
            _edicaoItemPedidoViewModel.FallbackModel.ProdutoPrecoTabela = _modeloItemPedido.ProdutoPrecoTabela;

            var precoLiquidoFormatado = _modeloPedido.PrecoLiquidoMedioFormatadoDoItem(_modeloItemPedido);
            _precoLiquido.AlterarTextoSemDispararEvento(precoLiquidoFormatado, _watchersCampos[_precoLiquido]);

            AtualizarCampoSt();

            DeterminarRentabilidadeDoItem(_pedido.ConfiguracaoRentabilidadeID);

            await ApresentarSugestoesConformePolitica();
        }

        /// <summary>
        /// Null text falls back to "1", which parses as 1. Blank text fails TryParse and uses its
        /// out value 0.
        /// </summary>
        private void CampoAlteradoFoiCotacao()
        {
            var textoDoCampo = _cotacao.Text ?? "1";
            if (decimal.TryParse(textoDoCampo, out var cotacao) || string.IsNullOrWhiteSpace(textoDoCampo))
            {
                (_modeloPedido, _modeloItemPedido) = _modeloPedido.AlterarCotacaoDoItem(_modeloItemPedido, cotacao);
                AtualizarCampoSt();
            }
        }

        /// <summary>
        /// Writes the model's formatted ST rate without firing the watcher. Only the exact text "0"
        /// hides the panel.
        /// </summary>
        private void AtualizarCampoSt()
        {
            string quantidadeCalculadaFormatada = _modeloPedido.AliquotaStFormatadoDoItem(_modeloItemPedido);
            _campoSt.AlterarTextoSemDispararEvento(quantidadeCalculadaFormatada, _watchersCampos[_campoSt]);

            bool deveEsconderCampoST = quantidadeCalculadaFormatada == "0";
            _painelSt.Visibility = deveEsconderCampoST ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Shows a progress dialog, waits for any pending recalculation, then runs the given
        /// action. The dialog is always closed.
        /// </summary>
        public async Task AbrirPoliticaSugestoesAsync(Action abrirSugestoes)
        {
            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                null,
                Resources.GetString(Resource.String.txt_aguarde),
                null,
                null,
                null);

            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }

                abrirSugestoes();
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Every lookup goes through the FindViewById override, so these references point into
        /// _layoutDaTela before it becomes the content view.
        /// </summary>
        private void CarregarLayouts()
        {
            _ultimaQuantidade = FindViewById<TextView>(Resource.Id.ultimaQuantidade);
            _ultimoPedido = FindViewById<TextView>(Resource.Id.ultimoPedido);
            _btnUltimoPedido = FindViewById<Button>(Resource.Id.btnUltimoPedido);
            _tabelaPrecoSpinner = FindViewById<Spinner>(Resource.Id.tabelaPrecoSpinner1);
            _painelCotacao = FindViewById<TextInputLayout>(Resource.Id.edicao_item_painel_cotacao);
            _cotacao = FindViewById<EditText>(Resource.Id.input_text_cotacao);

            _painelQuantidades = FindViewById<TextInputLayout>(Resource.Id.campoQuantidade);
            _painelQuantidadeUnica = FindViewById<RelativeLayout>(Resource.Id.painelQuantidadeUnica);
            _painelBotaoGrade = FindViewById<LinearLayout>(Resource.Id.painelBotaoGrade);
            _quantidadeEditText = FindViewById<EditText>(Resource.Id.inputTextQuantidade1);

            _camposGrade = new List<EditText>();

            _painelDescontos = FindViewById<LinearLayout>(Resource.Id.painelDeDescontoVendedor);
            _painelPrecoMedioPorKilo = FindViewById<TextInputLayout>(Resource.Id.campo_preco_medio_por_kilo);
            _campoPrecoMedioPorKilo = FindViewById<EditText>(Resource.Id.inputTextCampoPrecoMedioPorKilo);
            _precoLiquido = FindViewById<EditText>(Resource.Id.campo_preco_tipo_liquido);

            _quantidadeProdutosEstoque = FindViewById<TextView>(Resource.Id.quantidadeDeItensEmEstoque);
            _unidadeDoProduto = FindViewById<TextView>(Resource.Id.unidadeDoProduto);
            _precoOriginalDoProduto = FindViewById<TextView>(Resource.Id.precoOriginalDoProduto);
            _precoFinalDoProduto = FindViewById<TextView>(Resource.Id.precoFinalDoProduto);
            _quantidadeDoProduto = FindViewById<TextView>(Resource.Id.quantidadeDoProdutoView);
            _painelDaGrade = FindViewById<RelativeLayout>(Resource.Id.painelDaGrade);
            _mensagemDaGradeTexto = _painelDaGrade.FindViewById<TextView>(Resource.Id.mensagemDaGrade);
            _botaoAdicionarProduto = FindViewById<RelativeLayout>(Resource.Id.botaoAdicionar);
            _botaoRemoverProduto = FindViewById<RelativeLayout>(Resource.Id.botaoRemover);
            _painelDaImagem = FindViewById<View>(Resource.Id.painelMiniaturaImagem);
            _contadorImagensDoProduto = FindViewById<TextView>(Resource.Id.contadorImagensProduto);
            _nomeProduto = FindViewById<TextView>(Resource.Id.nomeProduto);
            _painelDaPromocao = FindViewById<View>(Resource.Id.painelDaPromocao);
            _percentualDescontoPromocao = _painelDaPromocao.FindViewById<TextView>(Resource.Id.percentualDescontoPromocaoView);
            _codigoDoProduto = FindViewById<TextView>(Resource.Id.labelDataPedido);
            _painelSobreProduto = FindViewById<LinearLayout>(Resource.Id.painelDetalhesProdutoSobre);
            _sobreProduto = _painelSobreProduto.FindViewById<TextView>(Resource.Id.sobreProduto);
            _sobreProdutoVerMais = _painelSobreProduto.FindViewById<Button>(Resource.Id.sobreProdutoVerMais);
            _totalPesoBruto = FindViewById<TextView>(Resource.Id.totalPesoBruto);
            _painelTotalPesoBruto = FindViewById<View>(Resource.Id.totalPesoBrutoLinearLayout);
            _textoReposicao = FindViewById<TextView>(Resource.Id.canhotoProdutoReposicao);
            _painelJaAdicionado = FindViewById<RelativeLayout>(Resource.Id.painelJaAdicionado);
            _textoJaAdicionadoComQuantidade = FindViewById<TextView>(Resource.Id.textoJaAdicionado);

            _painelDeDescontoPolitica = FindViewById<LinearLayout>(Resource.Id.painelDeDescontoPolitica);
            _painelInformacoesUltimoPedido = FindViewById(Resource.Id.painelUltimoPedido);
            _numeroDoUltimoPedido = FindViewById<TextView>(Resource.Id.numeroUltimoPedido);
            _iconeRentabilidadeView = FindViewById<ImageView>(Resource.Id.imagemRentabilidade);
            _linearLayoutSubtotalSaldoFlex = FindViewById<LinearLayout>(Resource.Id.linearLayoutSubtotalSaldoFlex);
            _tituloDEscontoDoVendedor = FindViewById<TextView>(Resource.Id.descontoDoVendedorTextView);
            _campoSt = FindViewById<EditText>(Resource.Id.campo_uf_st_pis_cofins);
            _campoIpi = FindViewById<EditText>(Resource.Id.campo_ipi);
            _infoAdicionais = FindViewById<EditText>(Resource.Id.informacoesAdicionaisTextView);

            _btnGrade = FindViewById<Button>(Resource.Id.btnGrades);
            _quantidadeGrade = FindViewById<TextView>(Resource.Id.quantidadeGrade);
            _painelListaGrades = FindViewById<LinearLayout>(Resource.Id.edicao_item_painel_lista_grades);
            _botaoPainelGradeVerMais = FindViewById<Button>(Resource.Id.edicao_item_botao_painel_grade_ver_mais);

            _painelSt = FindViewById<TextInputLayout>(Resource.Id.campo_st);
            _painelIpi = FindViewById<TextInputLayout>(Resource.Id.campo_ipi_painel);
            _avisoExibirPrecoMedio = FindViewById<ConstraintLayout>(Resource.Id.avisoExibirPrecoMedio);
            _descricaoDescontoPromocao = FindViewById<TextView>(Resource.Id.edicao_item_pedido_desconto_promocao_informacao);
            _descricaoDescontoPolitica = FindViewById<TextView>(Resource.Id.edicao_item_pedido_desconto_politica_informacao);
            _imagemPrincipalDoProduto = _painelDaImagem.FindViewById<ImageView>(Resource.Id.imagemPrincipalDoProduto);
        }

        /// <summary>
        /// The saldo flex footer views. They stay null when the standard footer is loaded instead.
        /// </summary>
        private void CarregarLayoutSaldoFlex()
        {
            _rodapeSaldoFlex = FindViewById<RelativeLayout>(Resource.Id.rodapeSaldoFlex);
            _saldoFlex = FindViewById<TextView>(Resource.Id.saldoFlex);
            _indicadorSaldoFlex = FindViewById<AppCompatImageView>(Resource.Id.imageViewIndicadorSaldoFlex);
            _subTotalItemPedido = FindViewById<TextView>(Resource.Id.subtotalItemPedidoView);
            _layoutPesoBrutoSaldoFlex = FindViewById<LinearLayout>(Resource.Id.layoutPesoBrutoSaldoFlex);
            _totalPesoBrutoPedido = FindViewById<TextView>(Resource.Id.totalPesoBrutoPedido);
            _progressBarCalculos = FindViewById<ProgressBar>(Resource.Id.ProgressBarCalculos);
            _iconeRentabilidadeNoRodapeView = FindViewById<ImageView>(Resource.Id.imagemRentabilidadeSaldoFlex);
            _linearLayoutSaldoFlex = FindViewById<ViewGroup>(Resource.Id.linearLayoutSaldoFlex);
        }

        /// <summary>
        /// The standard footer assigns the same subtotal, weight and progress fields from different
        /// view IDs.
        /// </summary>
        private void CarregarLayoutRodapePadrao()
        {
            _rodapeAntigo = FindViewById<RelativeLayout>(Resource.Id.rodapeAntigo);
            _subTotalItemPedido = FindViewById<TextView>(Resource.Id.subtotalItemPedido);
            _totalPesoBrutoPedido = FindViewById<TextView>(Resource.Id.totalPesoBrutoPedidoAntigo);
            _progressBarCalculos = FindViewById<ProgressBar>(Resource.Id.ProgressBarCalculosAntigo);
        }

        #endregion

        /// <summary>
        /// Lookups through this method search _layoutDaTela, inflated without a parent on the first
        /// call. SetContentView later shows this same view, so references found earlier are the
        /// ones on screen.
        /// </summary>
        public override View FindViewById(int id)
        {
            _layoutDaTela ??= LayoutInflater.Inflate(Resource.Layout.fragment_edicao_item_pedido_2, null);

            return _layoutDaTela.FindViewById(id);
        }
    }
}
