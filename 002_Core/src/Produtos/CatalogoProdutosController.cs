/*
 * Backs a product catalog screen used to add and edit the items of one stored order.
 * InicializarAsync loads the order, its Representada and any catalog items kept by the fallback
 * mechanism, and on Android (or on request) builds an immutable ModeloPedido from them. Tab
 * searches return products with promotion discounts attached, and each product touched gets an
 * ItemCatalogo in _itensCatalogo, keyed by product ID, holding its working ItemPedido. Quantity
 * changes update that item (and on Android the model), are written to the fallback store, and
 * trigger policy recalculation that raises the item and policy events. Salvar writes either the
 * model or the catalog items back to the database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Administrativo.RecursosBeta;
using Core.Categorias;
using Core.CondicoesDePagamento;
using Core.Configuracoes;
using Core.Empresas;
using Core.Impostos;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Entity;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Gateway;
using Core.PoliticasComerciais.Usecases;
using Core.Produtos.Grades.V3;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.SaldoFlex.Usecases;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.UI.Usecases;
using Core.TabelasDePreco;
using Xamarin.Essentials;
using static Core.Administrativo.RecursosBeta.AcessoRecursoBetaServices;

namespace Core.Produtos
{
    /// <summary>
    /// Reads the inherited RegistrosAtuais as the product list of the last search. InicializarAsync
    /// must run before the other members, because _pedido, _representada and _itensCatalogo are
    /// only set there. Dispose only detaches the ExibicaoInicialController handler; it does not
    /// clear caches or timers.
    /// </summary>
    public class CatalogoProdutosController : ListagemController<Produto>, IDisposable
    {
        /// <summary>
        /// When CategoriaSelecionada.ID equals this value, ObterFiltroDeCategorias passes null as
        /// the selected category instead of the ID.
        /// </summary>
        public const int IdFiltroProdutoSemCategoria = -1;
        /// <summary>
        /// Static, so one lock is shared by every controller instance; it guards the purge and
        /// reset of _bitmapCache in both cache-clearing methods.
        /// </summary>
        private static readonly object LockCache = new object();

        /// <summary>
        /// Raised when a zeroed item's first price changes, when the inner
        /// ExibicaoInicialController reports an update, and after policy application on platforms
        /// other than Android.
        /// </summary>
        public event EventHandler<ItemCatalogoAtualizadoEventArgs> ItemCatalogoAtualizado;
        /// <summary>
        /// The Android counterpart of ItemCatalogoAtualizado for policy and model updates.
        /// </summary>
        public event EventHandler<ItemCatalogoAtualizadoEventArgs> QuantidadeItemCatalogoAtualizado;
        /// <summary>
        /// Raised at the end of every AplicarPoliticasNosItensDoCatalogo run that is not cancelled,
        /// with the recalculated order copy.
        /// </summary>
        public event EventHandler<PoliticasAtualizadasEventArgs> PoliticasAtualizadas;
        /// <summary>
        /// Raised only when an item set to zero actually had suggestions to discard.
        /// </summary>
        public event EventHandler<SugestoesZeradasEventArgs> SugestoesZeradas;

        #region Propriedades
        private readonly IDeviceContext _context;
        private Representada _representada;
        private Pedidos.Pedido _pedido;
        private readonly int _pedidoId;
        /// <summary>
        /// Maps product ID to table ID to price. It is built once, on the first search after a
        /// cache clear, and only tables of Tipo "P" are looked up here.
        /// </summary>
        private Dictionary<int, Dictionary<int, decimal>> _precosLivreCache;
        /// <summary>
        /// Concurrent because it is read and written both from UI calls and from work started with
        /// AppTask.Run.
        /// </summary>
        private ConcurrentDictionary<int, Pedidos.ItemCatalogo> _itensCatalogo;
        private System.Timers.Timer _timerOperacaoRapida;
        private LRUCache<int, IDisposable> _bitmapCache;
        private ExibicaoInicialController _exibicaoInicialController = new ExibicaoInicialController();
        /// <summary>
        /// Maps product ID to the date and quantity of its last purchase. It is filled lazily by
        /// GerenciarCacheDeInformacoesDeReposicao and emptied when the category or category filter
        /// changes.
        /// </summary>
        public Dictionary<int, Tuple<DateTime, decimal>> ProdutosJaComprados = new Dictionary<int, Tuple<DateTime, decimal>>();
        private readonly MecanismoDeFallback _mecanismoDeFallback = new MecanismoDeFallback();
        private readonly ImagemProdutoHelper _imagemProdutoHelper;
        private readonly ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase;
        /// <summary>
        /// Every pending source is cancelled and the map is emptied by both LimparCache and
        /// LimparCacheDosProdutos.
        /// </summary>
        private readonly Dictionary<Task, CancellationTokenSource> _carregamentosImagem = new Dictionary<Task, CancellationTokenSource>();
        private readonly AtualizarPoliticasDeDescontoDoPedido _atualizarPoliticasDeDescontoDoPedido;
        private readonly AtribuirOrdemAoItemPedidoUsecase _atribuirOrdemAoItemPedidoUsecase;
        /// <summary>
        /// Recreated by InicializarLazyPromocoes; read through the Promocoes property.
        /// </summary>
        private Lazy<IEnumerable<IPolitica>> _promocoesLazy;
        private bool _podeDuplicarItensNoPedido;
        private readonly IModalValorMinimoPresenter _modalValorMinimoPresenter;
        private readonly ICategoriaGateway _categoriaGateway;
        private readonly ICategoriaClienteGateway _categoriaClienteGateway;
        private readonly IProdutoGateway _produtoGateway;
        /// <summary>
        /// Starts with the name "Selecionar todas" and the struct's default ID, so no specific
        /// category is chosen until the view sets one.
        /// </summary>
        private CategoriaViewStruct _categoriaSelecionada = new CategoriaViewStruct { Nome = "Selecionar todas" };
        private FiltroCategoria _filtroCategoriaSelecionado = FiltroCategoria.Todas;
        private readonly IPoliticaDeDescontosGateway _politicaDeDescontosGateway;
        /// <summary>
        /// The working model that quantity changes replace. _modeloPedidoOriginal keeps the state
        /// as first loaded, so callers can compare or revert.
        /// </summary>
        private ModeloPedido _modeloPedido;
        private ModeloPedido _modeloPedidoOriginal;
        /// <summary>
        /// When true, ZerarSugestoes tests the PossuiSugestoes flag instead of the Sugestoes list,
        /// and on Android the return from item editing takes the model-based policy path.
        /// </summary>
        private bool _deveCarregarSugestoesDeDescontosSobDemanda;
        private bool _temAcessoAoRecursoDeSaldoFlex;
        private bool _temAcessoAoRecursoDeConfiguracaoSt;
        private bool _temAcessoAoBetaDeCasasDecimais;
        private readonly ObterConfiguracaoICMSSTUsecase _obterConfiguracaoIcmsstUsecase;
        private readonly IIniciarModeloPedidoUseCase _iniciarModeloPedidoUseCase;
        private readonly ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase;
        private readonly ITabelaPrecoGateway _tabelaPrecoGateway;
        private readonly IProdutoTabelaPrecoGateway _produtoTabelaPrecoGateway;
        private readonly IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway;

        public CategoriaViewStruct CategoriaSelecionada
        {
            get { return _categoriaSelecionada; }
            // IDs are compared with null-conditional access, so assigning null over a set
            // category, or the reverse, counts as a change. An equal ID keeps the purchase cache.
            set
            {
                bool categoriaFoiAlterada = value?.ID != _categoriaSelecionada?.ID;

                _categoriaSelecionada = value;

                // Clearing ProdutosJaComprados makes the next search rebuild the reposição data
                // for the new category.
                if (categoriaFoiAlterada)
                    NotificarAlteracaoNaCategoria();
            }
        }

        public FiltroCategoria FiltroCategoriaSelecionado
        {
            get { return _filtroCategoriaSelecionado; }
            set
            {
                // Same change detection as CategoriaSelecionada: only a different enum value
                // clears the purchase cache.
                bool filtroCategoriaFoiAlterado = value != _filtroCategoriaSelecionado;

                _filtroCategoriaSelecionado = value;

                if (filtroCategoriaFoiAlterado)
                    NotificarAlteracaoNaCategoria();
            }
        }

        /// <summary>
        /// Starts as the first item of the stored order and is replaced by DefinirItemPedido. It
        /// chooses the price table for new items and supplies the currency rate copied by
        /// DefinirCotacao.
        /// </summary>
        public ItemPedido UltimoItemAlterado { get; private set; }
        #endregion

        #region Construtor
        /// <summary>
        /// Only builds gateways and use cases bound to the session's logged company; nothing about
        /// the order is read here. The default limiteDeRegistros of 0 makes
        /// NaoAtingiuLimiteDeRegistros false for any result count.
        /// </summary>
        public CatalogoProdutosController(
            IDeviceContext context,
            IModalValorMinimoPresenter modalValorMinimoPresenter,
            int pedidoId,
            int limiteDeRegistros = 0,
            bool deveCarregarSugestoesDeDescontosSobDemanda = false) : base(context)
        {
            _atualizarPoliticasDeDescontoDoPedido = AtualizarPoliticasDeDescontoDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _atribuirOrdemAoItemPedidoUsecase = AtribuirOrdemAoItemPedidoUsecaseFactory.Make();
            _modalValorMinimoPresenter = modalValorMinimoPresenter;
            _context = context;
            _pedidoId = pedidoId;
            LimiteDeRegistros = limiteDeRegistros;
            _deveCarregarSugestoesDeDescontosSobDemanda = deveCarregarSugestoesDeDescontosSobDemanda;

            var empresaId = Sessao.sessao.EmpresaLogada.ID;
            _categoriaGateway = CategoriaGatewaySQLiteFactory.Make(empresaId);
            _categoriaClienteGateway = CategoriaClienteGatewaySQLiteFactory.Make();
            _produtoGateway = ProdutoGatewaySQLiteFactory.Make(empresaId);
            _politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();
            _obterConfiguracaoIcmsstUsecase = ObterConfiguracaoICMSSTUsecaseFactory.Make(empresaId);
            _iniciarModeloPedidoUseCase = IniciarModeloPedidoUseCaseFactory.Make(empresaId);
            _imagemProdutoHelper = new ImagemProdutoHelper();
            _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase = ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory.Make();
            _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase = ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _tabelaPrecoGateway = TabelaPrecoSQLiteGatewayFactory.Make(empresaId);
            _produtoTabelaPrecoGateway = ProdutoTabelaPrecoGatewaySQLiteFactory.Make();
            _produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
        }

        /// <summary>
        /// Order matters: the beta flags are read first because CarregarModeloPedido passes them
        /// on, and _representada must exist before the lazy promotions run. Without the model
        /// branch (iOS without carregarModelo), _modeloPedido stays unset unless AtualizarModelo
        /// assigns one, so the model-based members must not be used there.
        /// </summary>
        public async Task InicializarAsync(bool carregarModelo = false)
        {
            CarregarBetas();
            _pedido = Pedidos.Pedido.BuscarPedidoPorID(_pedidoId);
            _representada = MobileBD.bd.GetItem<Representada>(_pedido.RepresentadaID);
            // Restores the catalog items last written by GravarItemsFallback; a null result means
            // nothing was stored, and an empty map is used.
            _itensCatalogo = _mecanismoDeFallback.RecuperarItemsFallback() ?? new ConcurrentDictionary<int, Pedidos.ItemCatalogo>();
            _temAcessoAoRecursoDeSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(_pedido.EmpresaID, _pedido.RepresentadaID, _pedido.CriadorID);
            UltimoItemAlterado = _pedido.Itens.FirstOrDefault();
            _podeDuplicarItensNoPedido = ConfiguracoesGatewayFactory.Make().PermiteDuplicarItensNoPedido(Sessao.sessao.EmpresaLogada.ID);
            _exibicaoInicialController.ItemCatalogoAtualizado += ExibicaoInicialControllerOnItemCatalogoAtualizado;
            InicializarLazyPromocoes();
            if (DeviceInfo.Platform == DevicePlatform.Android || carregarModelo)
            {
                await CarregarModeloPedido(_pedido, _itensCatalogo);
            }
        }

        private void CarregarBetas()
        {
            _temAcessoAoRecursoDeConfiguracaoSt = TemAcessoAoRecursoConfiguracaoSt();
            _temAcessoAoBetaDeCasasDecimais = TemAcessoAoRecursoCasasDecimais();
        }
        #endregion

        #region LazyPromocoes
        private IEnumerable<IPolitica> Promocoes => _promocoesLazy.Value;
        /// <summary>
        /// The query runs once, on first access to Promocoes, with DateTime.Now taken at that
        /// moment. The true flag makes the Lazy thread-safe, so parallel first reads still run it a
        /// single time.
        /// </summary>
        private void InicializarLazyPromocoes()
        {
            _promocoesLazy = new Lazy<IEnumerable<IPolitica>>(() =>
            {
                var promocaoGateway = new PromocaoGatewaySQLite(DateTime.Now);
                return promocaoGateway.ObterPromocoesAtivas(_representada.ID);
            }, true);
        }
        #endregion

        #region ModeloPedido

        /// <summary>
        /// Runs the merge and model construction off the calling thread through AppTask.Run. The
        /// working model starts as a with-copy of the original, so they are separate instances.
        /// </summary>
        private async Task CarregarModeloPedido(Pedido pedido, ConcurrentDictionary<int, ItemCatalogo> itensCatalogo)
        {
            await AppTask.Run(() =>
            {
                var itensParaCarregarModelo = ObterItensParaCarregarPedido(pedido, itensCatalogo);
                _modeloPedidoOriginal = _iniciarModeloPedidoUseCase.Executar(pedido, itensParaCarregarModelo, _temAcessoAoRecursoDeSaldoFlex, _temAcessoAoRecursoDeConfiguracaoSt, _politicaDeDescontosGateway, _temAcessoAoBetaDeCasasDecimais);
                _modeloPedido = _modeloPedidoOriginal with { };
            });
        }

        /// <summary>
        /// Merges fallback catalog items into the order's items. Fallback entries with quantity
        /// above zero are expanded to their grade items when they have any. Those whose ID matches
        /// an order item replace it in place, and the rest are appended. For example, order items
        /// 10 and 11 plus fallback items 11 (quantity 3) and 20 (quantity 2, from another PedidoID)
        /// give 10, the fallback 11, and 20 with a fresh ID and this order's PedidoID. Fallback
        /// items at zero are dropped, so the stored version of such an item is kept.
        /// </summary>
        private List<ItemPedido> ObterItensParaCarregarPedido(Pedido pedido, ConcurrentDictionary<int, ItemCatalogo> itensCatalogo)
        {
            var itensComquantidadeDiferenteDeZero = itensCatalogo
                .Where(itemCatalogo => itemCatalogo.Value.ItemPedido.Quantidade > decimal.Zero)
                .SelectMany(itemCatalogo => itemCatalogo.Value.ItensGrade.Any()
                    ? itemCatalogo.Value.ItensGrade
                    : new List<ItemPedido> { itemCatalogo.Value.ItemPedido })
                .ToList();

            var itensDoPedido = pedido.Itens;

            // The replacement writes into pedido.Itens itself, so the controller's _pedido ends up
            // holding the fallback versions too.
            foreach (var itemPedidoFallback in itensComquantidadeDiferenteDeZero.Where(item => itensDoPedido.Any(pedidoItem => pedidoItem.ID == item.ID)))
            {
                var indexDoItemDoPedido = itensDoPedido.FindIndex(item => item.ID == itemPedidoFallback.ID);
                itensDoPedido[indexDoItemDoPedido] = itemPedidoFallback;
            }

            var itensParaCriarModelo = itensComquantidadeDiferenteDeZero.Where(item => !itensDoPedido.Any(pedidoItem => pedidoItem.ID == item.ID))
                .ToList();

            var itensFinais = itensDoPedido.Concat(itensParaCriarModelo).ToList();

            foreach (var item in itensFinais)
            {
                // Items from another order get a new ID from ModeloPedido.ProximoIdParaNovosItens
                // so they are treated as new lines of this order.
                if (item.PedidoID != pedido.ID)
                {
                    item.ID = ModeloPedido.ProximoIdParaNovosItens;
                    item.PedidoID = pedido.ID;
                }

                item.EmpresaID = pedido.EmpresaID;
            }

            return itensFinais;
        }


        public Pedidos.Pedido GetPedido() => _pedido;
        public ModeloPedido ObterModeloPedido() => _modeloPedido;
        public ModeloPedido ObterModeloPedidoOriginal() => _modeloPedidoOriginal;
        public bool TemAcessoAoSaldoFlex() => _temAcessoAoRecursoDeSaldoFlex;

        public void AtualizarModelo(ModeloPedido modeloPedidoAtualizado)
        {
            _modeloPedido = modeloPedidoAtualizado;
        }

        /// <summary>
        /// On iOS the quantity comes straight from the ItemPedido. Elsewhere the model is searched:
        /// grade V3 products match on aggregator product ID and grade group, and others match on
        /// item ID and product ID. No match returns 0; a match returns the model's calculated
        /// quantity, not the raw value.
        /// </summary>
        public decimal ObterQuantidade(Produto produto, ItemPedido itemPedido)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                return itemPedido.Quantidade;

            var itemPedidoModelo = _modeloPedido.Itens.FirstOrDefault(item =>
                produto.UsaGradeV3()
                    ? item.Produto.ProdutoAgregadorId == produto.ID && item.GrupoGrade == itemPedido.GrupoGrades
                    : item.Id == itemPedido.ID && item.Produto.Id == produto.ID);

            if (itemPedidoModelo is null)
                return 0;

            return _modeloPedido.QuantidadeCalculadaDoItem(itemPedidoModelo);
        }

        /// <summary>
        /// Each change is applied to the builder in the dictionary's enumeration order, and the
        /// builder returned by each call is kept. BuildItens produces the replacement model once
        /// all changes are in.
        /// </summary>
        public void AtualizarModelo(Dictionary<int, (ItemCatalogo itemCatalogo, decimal)> produtosAlterados)
        {
            var builder = new ModeloPedidoBuilder(_modeloPedido, _pedido.Cliente.Suframa, _pedido.Cliente.ExcecaoFiscalID, _temAcessoAoRecursoDeConfiguracaoSt, _temAcessoAoBetaDeCasasDecimais, _temAcessoAoRecursoDeSaldoFlex, _obterConfiguracaoIcmsstUsecase, _tabelaPrecoGateway, _produtoTabelaPrecoGateway, _produtoGateway);

            foreach (var produtoAlterado in produtosAlterados)
            {
                builder = builder.AlterarQuantidadeProduto(produtoAlterado.Key, produtoAlterado.Value);
            }

            _modeloPedido = builder.BuildItens();
        }

        #endregion

        #region Políticas
        /// <summary>
        /// Takes the final price before and after the recalculation so that listeners are only
        /// notified when the price really moved.
        /// </summary>
        private void CalcularPrecoDoItemPelaPrimeiraVezEInvocarItemCatalogoAtualizado(ItemCatalogo itemCatalogo)
        {
            var precoFinalAntigo = itemCatalogo.ItemPedido.PrecoFinal;
            CalcularPrecoDoItemPelaPrimeiraVez(itemCatalogo);
            if (PrecoAntigoEhDiferenteDoPrecoAtual(itemCatalogo, precoFinalAntigo))
                ItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
        }

        private static bool PrecoAntigoEhDiferenteDoPrecoAtual(ItemCatalogo itemCatalogo, decimal precoFinalAntigo) => precoFinalAntigo != itemCatalogo.ItemPedido.PrecoFinal;

        /// <summary>
        /// Clears RecalcularPrecoInicial first, so an item is recalculated once per flag. Promotion
        /// discounts are reapplied to the product, the table is chosen from UltimoItemAlterado, and
        /// the net price is derived from the table price and the item's promotion discounts, with
        /// both other discount lists empty. Table price, default price, table ID and final price
        /// are written to the item, and IPI is zeroed for Suframa clients.
        /// </summary>
        public void CalcularPrecoDoItemPelaPrimeiraVez(ItemCatalogo itemCatalogo)
        {
            itemCatalogo.RecalcularPrecoInicial = false;
            var itemPedido = itemCatalogo.ItemPedido;
            var produto = itemCatalogo.Produto;
            produto = AtribuirDescontosDePromocoesAoProduto(produto);
            var tabela = ObterTabelaDePreco(_pedido);
            var precoDoProduto = ObterPrecoDoProduto(produto, tabela);
            var precoFinal = ObterPrecoLiquidoDoItem.Executar(precoDoProduto, Array.Empty<decimal>(), itemPedido.DescontosDePromocoes, Array.Empty<decimal>());

            itemCatalogo.Produto = produto;
            itemPedido.ProdutoPrecoTabela = precoDoProduto;
            itemPedido.ProdutoPrecoTabelaPadrao = produto.PrecoTabela;
            itemPedido.TabelaPrecoID = tabela.ID;
            itemPedido.PrecoFinal = precoFinal;
            ZerarIpiDoItemSeClienteTemSuframa(itemPedido);
        }

        /// <summary>
        /// The table depends on the session's company and collaborator, the given order and
        /// UltimoItemAlterado. A change to the last item can therefore move new items to another
        /// table.
        /// </summary>
        private ITabelaPreco ObterTabelaDePreco(Pedido pedido)
        {
            return ObterTabelaPrecoParaNovoItemPedidoUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId, pedido)
                .Executar(UltimoItemAlterado);
        }

        /// <summary>
        /// Any non-empty Suframa value on the order's client zeroes the item's IPI; null or empty
        /// leaves it.
        /// </summary>
        private void ZerarIpiDoItemSeClienteTemSuframa(ItemPedido itemPedido)
        {
            if (string.IsNullOrEmpty(_pedido.ClienteSuframa))
                return;

            itemPedido.ProdutoIPI = decimal.Zero;
        }

        /// <summary>
        /// Delegates to ExibicaoInicialController, whose ItemCatalogoAtualizado events are relayed
        /// through this controller.
        /// </summary>
        private async Task AplicarPoliticaAoPrecoDoItemPelaPrimeiraVez(ItemCatalogo itemCatalogo)
        {
            await (_exibicaoInicialController?.AplicarPoliticaAoPrecoDoItemPelaPrimeiraVezAsync(_pedido, itemCatalogo));
        }

        /// <summary>
        /// Forwards the inner controller's sender and arguments unchanged, so listeners see that
        /// controller as the sender.
        /// </summary>
        private void ExibicaoInicialControllerOnItemCatalogoAtualizado(object sender, ItemCatalogoAtualizadoEventArgs e)
        {
            ItemCatalogoAtualizado?.Invoke(sender, e);
        }

        /// <summary>
        /// After Dispose the inner controller is null and this call does nothing.
        /// </summary>
        private void CancelarAsyncTasksVencidas(IProduto produto)
        {
            _exibicaoInicialController?.CancelarAsyncTasksVencidas(produto);
        }
        #endregion

        #region ItemCatalogo
        /// <summary>
        /// Returns the product's cached ItemCatalogo or builds one. A new entry looks up the grade
        /// snapshot for grade V3 products, reuses or creates an ItemPedido, and only computes the
        /// first price when a brand-new item was created; it then copies the currency rate and
        /// stores the entry. An existing entry gets the rate only while at zero quantity, always
        /// refreshes PesoBruto, and recalculates its price when DefinirItemPedido flagged a table
        /// change.
        /// </summary>
        public ItemCatalogo CriarOuObterItemCatalogo(Produto produto)
        {
            ItemCatalogo itemCatalogo;

            if (!_itensCatalogo.TryGetValue(produto.ID, out itemCatalogo))
            {
                var snapshot = produto.UsaGradeV3() ? _produtoGradeSnapshotGateway.ObterPorProdutoId(produto.ID) : null;

                var (itemPedido, precoCalculado) = ObterResultadoItemPedidoVerificandoParametroDeItensDuplicados(produto, snapshot);
                itemCatalogo = new ItemCatalogo { Produto = produto, ItemPedido = itemPedido };

                if (precoCalculado)
                {
                    CalcularPrecoDoItemPelaPrimeiraVez(itemCatalogo);
                }

                DefinirCotacao(itemCatalogo);

                _itensCatalogo[produto.ID] = itemCatalogo;
            }
            else
            {
                if (itemCatalogo.ItemPedido.Quantidade == 0)
                {
                    DefinirCotacao(itemCatalogo);
                }

                //Por enquanto isso é necessário para que o campo PesoBruto seja sincronizado.
                itemCatalogo.ItemPedido.ProdutoPesoBruto = produto.PesoBruto;

                if (itemCatalogo.RecalcularPrecoInicial)
                {
                    CalcularPrecoDoItemPelaPrimeiraVez(itemCatalogo);
                }
            }

            return itemCatalogo;
        }


        /// <summary>
        /// With duplicates allowed every catalog entry starts as a new order item with its price
        /// computed; otherwise an existing order or model item is reused first.
        /// </summary>
        private (ItemPedido item, bool recalcularPreco) ObterResultadoItemPedidoVerificandoParametroDeItensDuplicados(Produto produto, ProdutoGradeSnapshot snapshot)
        {
            if (PermiteDuplicarItensNoPedido())
                return (ObterNovoItemPedido(produto, snapshot), true);

            return ObterResultadoItemPedidoOuNovoItemSeNaoExistir(produto, snapshot);
        }

        public virtual bool PermiteDuplicarItensNoPedido() => _podeDuplicarItensNoPedido;

        public bool NaoPermiteDuplicarItensNoPedido() => !_podeDuplicarItensNoPedido;

        /// <summary>
        /// For products of Tipo "A" the item is rebuilt from the first model item that names this
        /// product as its aggregator, so _modeloPedido must be loaded for those products. Otherwise
        /// a clone of the order's item for the product is used. Reused items keep their price
        /// (false); only a newly created item asks for the first price.
        /// </summary>
        private (ItemPedido, bool recalcularPreco) ObterResultadoItemPedidoOuNovoItemSeNaoExistir(Produto produto, ProdutoGradeSnapshot snapshot)
        {
            if(produto.Tipo == "A" && _modeloPedido.Itens.Any(i => i.Produto.ProdutoAgregadorId == produto.ID))
            {
                var modeloItem = _modeloPedido.Itens.First(i => i.Produto.ProdutoAgregadorId == produto.ID);

                return (Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaItemPedido(modeloItem, Sessao.sessao.EmpresaLogada.ID, new ObterUrlDaImagemDoProduto()), false);
            }

            if (ObterItemClonadoDoPedido(_pedido, produto) is ItemPedido item)
                return (item, false);

            return (ObterNovoItemPedido(produto, snapshot), true);
        }

        /// <summary>
        /// Returns a clone of the first order item with this product, or null if there is none, so
        /// catalog edits do not touch the stored order's item.
        /// </summary>
        private IItemPedido ObterItemClonadoDoPedido(IPedido pedido, Produto produto) =>
            pedido.Itens.FirstOrDefault(p => p.ProdutoID == produto.ID)?.Clone();

        /// <summary>
        /// Builds an unsaved item from the product's current data. Every applied rule must have at
        /// least one Escalonamento, because its first discount is taken. The Select is deferred and
        /// re-evaluated on each enumeration. Grade V3 products get a new group key: the GUID's
        /// 36-character text without its four dashes, 32 hex characters.
        /// </summary>
        private ItemPedido ObterNovoItemPedido(Produto produto, ProdutoGradeSnapshot snapshot)
        {
            return new ItemPedido
            {
                ID = ModeloPedido.ProximoIdParaNovosItens,
                PedidoID = _pedido.ID,
                EmpresaID = _pedido.EmpresaID,
                PrecoMinimo = produto.PrecoMinimo,
                ProdutoID = produto.ID,
                ProdutoIPI = produto.IPI,
                ProdutoMoeda = produto.Moeda,
                ProdutoTipoIPI = produto.TipoIPI,
                ST = produto.ST,
                ProdutoPesoBruto = produto.PesoBruto,
                Pedido = _pedido,
                RegrasItemPedidoPromocao = produto.RegrasAplicadas.Select(regra => new RegraItemPedido
                {
                    Desconto = regra.Escalonamento.First().Desconto,
                    RegraID = regra.ID
                }),
                ProdutoNcmId = produto.NCMID,
                ProdutoAltura = produto.Altura,
                ProdutoLargura = produto.Largura,
                ProdutoComprimento = produto.Comprimento,
                ProdutoMultiplo = produto.Multiplo,
                ProdutoPesoDimensoesUnitario = produto.PesoDimensoesUnitario,
                ProdutoGradeSnapshotID = snapshot?.ID,
                ProdutoNome = produto.Nome,
                ProdutoCodigo = produto.Codigo,
                GrupoGrades = produto.UsaGradeV3() ? Guid.NewGuid().ToString().Replace("-", "") : null
            };
        }

        /// <summary>
        /// The cached price is used only for tables of Tipo "P" with an entry for both the product
        /// and the table. With a cache of {7: {3: 12.50}}, product 7 on Tipo "P" table 3 gives
        /// 12.50, while table 4 or another type falls through to BuscarPrecoProduto.
        /// </summary>
        private decimal ObterPrecoDoProduto(Produto produto, ITabelaPreco tabela)
        {
            if (tabela.Tipo == "P" &&
                _precosLivreCache != null &&
                _precosLivreCache.ContainsKey(produto.ID) &&
                _precosLivreCache[produto.ID].ContainsKey(tabela.ID))
            {
                return _precosLivreCache[produto.ID][tabela.ID];
            }

            return tabela.BuscarPrecoProduto(produto);
        }

        /// <summary>
        /// Same table and price rules as the first-price calculation, but for any given order.
        /// </summary>
        public decimal DeterminarPrecoDoItemCatalogo(Pedido pedido, Produto produto)
        {
            var tabela = ObterTabelaDePreco(pedido);
            return ObterPrecoDoProduto(produto, tabela);
        }
        #endregion

        #region Produto

        public override IEnumerable<Produto> BuscarRegistros(string pesquisa, TipoPesquisa opcaoPesquisa)
        {
            var produtos = AbaSelecionada switch
            {
                TipoDaAbaSelecionadaCatalogo.Reposicao => BuscarProdutosEmReposicao(),
                TipoDaAbaSelecionadaCatalogo.Promocoes => BuscarProdutosEmPromocao(),
                TipoDaAbaSelecionadaCatalogo.Destaques => BuscarProdutosEmDestaque(),
                TipoDaAbaSelecionadaCatalogo.Todos => BuscarProtudosEmTodos(pesquisa),
                _ => new List<Produto>()
            };

            if (!_imagemProdutoHelper.PossuiImagemProduto())
                _imagemProdutoHelper.CarregarCacheImagemProduto(ImagemProduto.BuscarImagensProduto(_representada, produtos));

            if (_precosLivreCache == null)
                _precosLivreCache = ProdutoTabelaPrecoGatewaySQLiteFactory.Make().ObterMapeamentoDePrecos(produtos);

            GerenciarCacheDeInformacoesDeReposicao();

            return produtos;
        }

        /// <summary>
        /// Queries only while the dictionary is empty. A category change, which clears it, forces a
        /// reload on the next search; an empty query result makes every search query again.
        /// </summary>
        private void GerenciarCacheDeInformacoesDeReposicao()
        {
            if (ProdutosJaComprados.Any())
                return;

            var produtosEmReposicao = BuscarProdutosEmReposicaoNoGateway();

            foreach (var produto in produtosEmReposicao)
            {
                ProdutosJaComprados[produto.ID] = System.Tuple.Create(produto.DataDaUltimaCompra,
                    produto.QuantidadeDaUltimaCompra);
            }
        }

        private void NotificarAlteracaoNaCategoria()
        {
            ProdutosJaComprados.Clear();
        }

        /// <summary>
        /// Unlike the lazy Promocoes, this queries again on each call using the current time, so
        /// each search sees the policies active at that moment.
        /// </summary>
        private IEnumerable<IPolitica> ConsultarPromocoesAtivas()
        {
            var politicaGateway = new PoliticaGatewaySQLite(DateTime.Now);
            return politicaGateway
                .ConsultarPoliticas(false, true, true, _representada.ID);
        }

        /// <summary>
        /// Fetches one page of at most LimiteDeRegistros products matching the text and category
        /// filter, ordered by code and name, then attaches active promotion discounts.
        /// </summary>
        private IEnumerable<Produto> BuscarProtudosEmTodos(string pesquisa)
        {
            var filtroCategorias = ObterFiltroDeCategorias();

            var produtos = _produtoGateway.Buscar(
                _representada,
                pesquisa,
                filtroCategorias,
                OrdenacaoDeProdutos.PorCodigoENomeDoProduto,
                LimiteDeRegistros,
                0,
                0);

            return CalculaDescontosDasPoliticasEAtribuiAoProduto(produtos, ConsultarPromocoesAtivas());
        }

        /// <summary>
        /// Combines the company plan, the order's client and Representada, the selected filter and
        /// the selected category. The sentinel -1 becomes a null category.
        /// </summary>
        private FiltroDeCategorias ObterFiltroDeCategorias()
        {
            var obterFiltroDeCategorias = new ObterFiltroDeCategoriasParaProdutos(
                _categoriaGateway,
                _categoriaClienteGateway);

            var plano = Sessao.sessao.EmpresaLogada.Plano;
            var clienteId = _pedido.ClienteID;
            var representadaId = _pedido.RepresentadaID;
            var filtroCategoria = FiltroCategoriaSelecionado;
            var categoriaSelecionada = CategoriaSelecionada.ID == IdFiltroProdutoSemCategoria ? null : CategoriaSelecionada.ID;

            return obterFiltroDeCategorias.Executar(
                plano,
                clienteId,
                representadaId,
                filtroCategoria,
                categoriaSelecionada);
        }

        /// <summary>
        /// Products already bought by the order's client, with current promotion discounts
        /// attached.
        /// </summary>
        private IEnumerable<Produto> BuscarProdutosEmReposicao()
        {
            var produtos = BuscarProdutosEmReposicaoNoGateway();
            var promocoes = ConsultarPromocoesAtivas();
            return CalculaDescontosDasPoliticasEAtribuiAoProduto(produtos, promocoes);
        }

        private IEnumerable<Produto> BuscarProdutosEmReposicaoNoGateway()
        {
            var filtroCategorias = ObterFiltroDeCategorias();
            var produtos = _produtoGateway.BuscarProdutosParaReposicao(_pedido.RepresentadaID, _pedido.ClienteID, filtroCategorias);
            return produtos;
        }

        /// <summary>
        /// Groups come from a different policy query than the promotions, while the promotions
        /// still supply the discounts attached to each product.
        /// </summary>
        private IEnumerable<Produto> BuscarProdutosEmDestaque()
        {
            var politicaGateway = new PoliticaGatewaySQLite(DateTime.Now);
            var gruposDoCatalogo = politicaGateway
                .ConsultarPoliticas(true, false, true, _representada.ID)
                .ToList();

            var promocoes = ConsultarPromocoesAtivas();

            return BuscarProdutosConformePoliticas(gruposDoCatalogo, promocoes);
        }

        /// <summary>
        /// The active promotions serve both as group headers and as the source of discounts.
        /// </summary>
        private IEnumerable<Produto> BuscarProdutosEmPromocao()
        {
            var promocoes = ConsultarPromocoesAtivas();
            return BuscarProdutosConformePoliticas(promocoes, promocoes);
        }

        /// <summary>
        /// Always uses FiltroCategoria.Todas with no selected category, so only the client's
        /// allowed categories limit these tabs, not the user's category choice.
        /// </summary>
        private IEnumerable<Produto> BuscarProdutosConformePoliticas(IEnumerable<IPolitica> gruposDoCatalogo, IEnumerable<IPolitica> promocoes)
        {
            var obterFiltroDeCategorias = new ObterFiltroDeCategoriasParaProdutos(_categoriaGateway, _categoriaClienteGateway);

            var filtroDeCategorias = obterFiltroDeCategorias.Executar(
                Sessao.sessao.EmpresaLogada.Plano,
                _pedido.ClienteID,
                _pedido.RepresentadaID,
                FiltroCategoria.Todas);

            var categoriasDoCliente = filtroDeCategorias.Categorias;

            return CalculaDescontosDasPoliticasEAtribuiAoProduto(
                BuscarProdutosAgrupadosPorPolitica(gruposDoCatalogo, categoriasDoCliente, _produtoGateway),
                promocoes);
        }

        /// <summary>
        /// Each policy adds the products listed by its filter, tagged with the policy as
        /// HeaderDoCatalogo, so a product in two policies is added once per policy. Products
        /// without a category always pass, and a null category list disables the filter.
        /// </summary>
        public static IEnumerable<Produto> BuscarProdutosAgrupadosPorPolitica(
            IEnumerable<IPolitica> politicas,
            IEnumerable<int> categoriasDoCliente,
            IProdutoGateway produtoGateway)
        {
            List<Produto> produtos = new List<Produto>();

            foreach (var politica in politicas)
            {
                var produtosDaPolitica = produtoGateway.BuscarProdutosPorID(PoliticaEntity.ObterProdutosIDsDoFiltro(politica));

                if (categoriasDoCliente != null)
                    produtosDaPolitica = produtosDaPolitica.Where(produto => !produto.CategoriaID.HasValue ||
                                                                             categoriasDoCliente.Contains(produto.CategoriaID.Value));

                foreach (var produto in produtosDaPolitica)
                {
                    produto.HeaderDoCatalogo = politica;
                    produtos.Add(produto);
                }
            }

            return produtos;
        }

        /// <summary>
        /// Wraps the product in a one-element array so the static calculation can be reused; the
        /// same product instance comes back with its rules and percentage set.
        /// </summary>
        private Produto AtribuirDescontosDePromocoesAoProduto(Produto produto)
        {
            return CalculaDescontosDasPoliticasEAtribuiAoProduto(new[] { produto }, Promocoes).First();
        }

        /// <summary>
        /// Mutates each product and returns the same sequence. The rule-to-products map is cached
        /// per call, so every rule's products are resolved once however many products are checked.
        /// Each product's RegrasAplicadas is reset, then every matching rule adds its first
        /// escalation discount and is unioned in. For example, rules with discounts 10 and 5 both
        /// listing product 5 give it those two rules and a percentage from
        /// SomarPercentuaisDeDesconto applied to [10, 5].
        /// </summary>
        public static IEnumerable<Produto> CalculaDescontosDasPoliticasEAtribuiAoProduto(IEnumerable<Produto> produtos, IEnumerable<IPolitica> promocoes)
        {
            var produtosDasRegrasDasPoliticas = new Dictionary<int, IEnumerable<int>>();
            var descontosEntity = new Pedidos.DescontoEntity();

            foreach (var produto in produtos)
            {
                var descontosDasPromocoes = new List<decimal>();

                produto.RegrasAplicadas = new List<IRegra>();

                foreach (var politica in promocoes)
                {
                    foreach (var regra in politica.Regras)
                    {
                        //Evita recalcular os produtos de uma regra já consultada
                        if(!produtosDasRegrasDasPoliticas.TryGetValue(regra.ID, out var produtosDaRegra))
                        {
                            produtosDaRegra = PoliticaEntity.ObterProdutosIDsDaRegra(regra); 
                            produtosDasRegrasDasPoliticas.Add(regra.ID, produtosDaRegra);
                        }

                        if (produtosDaRegra.Contains(produto.ID))
                        {
                            descontosDasPromocoes.Add(regra.Escalonamento.First().Desconto);
                            produto.RegrasAplicadas = produto.RegrasAplicadas.Union(new[] { regra });
                        }
                    }
                }

                produto.PercentualDeDescontosDasPromocoes = descontosEntity.SomarPercentuaisDeDesconto(descontosDasPromocoes);
            }

            return produtos;
        }

        /// <summary>
        /// Erases the stored fallback items before clearing caches, so a later InicializarAsync
        /// starts with an empty catalog.
        /// </summary>
        public void FecharEdicaoCatalogo()
        {
            _mecanismoDeFallback.ZerarItemsFallback();
            LimparCache();
        }

        /// <summary>
        /// Cancels image loads, purges the bitmap cache and clears the base cache, but keeps the
        /// image helper data and the price cache, unlike LimparCache.
        /// </summary>
        public void LimparCacheDosProdutos()
        {
            foreach (var carregamento in _carregamentosImagem.Keys)
            {
                _carregamentosImagem[carregamento].Cancel();
            }

            _carregamentosImagem.Clear();

            lock (LockCache)
            {
                if (_bitmapCache != null)
                {
                    _bitmapCache.Purge();
                    _bitmapCache = null;
                }
            }

            base.LimparCache();
        }

        /// <summary>
        /// Also resets the image helper and the price cache, so the next BuscarRegistros reloads
        /// product images and rebuilds the price map.
        /// </summary>
        public override void LimparCache()
        {
            _imagemProdutoHelper.LimparCacheImagemProduto();
            _precosLivreCache = null;
            foreach (var carregamento in _carregamentosImagem.Keys)
            {
                _carregamentosImagem[carregamento].Cancel();
            }

            _carregamentosImagem.Clear();

            lock (LockCache)
            {
                if (_bitmapCache != null)
                {
                    _bitmapCache.Purge();
                    _bitmapCache = null;
                }
            }

            base.LimparCache();
        }

        public TipoDaAbaSelecionadaCatalogo AbaSelecionada { get; set; }

        /// <summary>
        /// Stored on the session's logged company and saved at once on each assignment, so the
        /// choice persists per company rather than per controller.
        /// </summary>
        public TipoVisualizacaoCatalogo TipoVisualizacao
        {
            get => (TipoVisualizacaoCatalogo)Sessao.sessao.EmpresaLogada.TipoVisualizacaoCatalogo;
            set
            {
                Sessao.sessao.EmpresaLogada.TipoVisualizacaoCatalogo = (int)value;
                Sessao.sessao.EmpresaLogada.Salvar();
            }
        }

        public bool TipoVisualizacaoProdutoUnico => TipoVisualizacao == TipoVisualizacaoCatalogo.ProdutoUnico;

        /// <summary>
        /// Returns the inherited list itself, so changes made by the caller affect the controller's
        /// results.
        /// </summary>
        public List<Produto> BuscarTodosProdutos()
        {
            return RegistrosAtuais;
        }

        public Produto BuscarProduto(int id)
        {
            return RegistrosAtuais.FirstOrDefault(p => p.ID == id);
        }

        public bool ControlarEstoque() => _representada.ControlarEstoque;

        /// <summary>
        /// Splits the products into runs of consecutive entries with the same
        /// HeaderDoCatalogo.Nome, only on the Promoções and Destaques tabs. Headers A, A, B, A give
        /// [[A, A], [B], [A]]. An empty input or another tab returns an empty list.
        /// </summary>
        public List<List<Produto>> AgruparProdutosConformePolitica(IEnumerable<Produto> produtos)
        {
            var produtosAgrupados = new List<List<Produto>>();

            if (produtos.Any() && (IsAbaPromocoes() || IsAbaDestaque()))
            {
                List<Produto> agrupamento = null;
                for (int i = 0; i < produtos.Count(); i++)
                {
                    var produtoAtual = produtos.ElementAt(i);
                    Produto produtoAnterior = null;
                    if (i > 0) produtoAnterior = produtos.ElementAt(i - 1);

                    if (produtoAnterior == null ||
                        produtoAnterior.HeaderDoCatalogo.Nome != produtoAtual.HeaderDoCatalogo.Nome)
                    {
                        if (agrupamento != null)
                            produtosAgrupados.Add(agrupamento);

                        agrupamento = new List<Produto>();
                    }

                    agrupamento.Add(produtoAtual);
                }

                // Adds the last run, which the loop only closes when a new header starts.
                produtosAgrupados.Add(agrupamento);
            }

            return produtosAgrupados;
        }

        /// <summary>
        /// Returns null when the product has no entry yet, unlike CriarOuObterItemCatalogo.
        /// </summary>
        public ItemCatalogo ObterItemCatalogo(Produto produto)
        {
            if (!_itensCatalogo.ContainsKey(produto.ID))
            {
                return null;
            }

            return _itensCatalogo[produto.ID];
        }

        /// <summary>
        /// The rate is copied only when the last changed item uses the same currency; otherwise the
        /// item keeps its own rate.
        /// </summary>
        private void DefinirCotacao(ItemCatalogo itemCatalogo)
        {
            if (UltimoItemAlterado != null && UltimoItemAlterado.ProdutoMoeda == itemCatalogo.ItemPedido.ProdutoMoeda)
            {
                itemCatalogo.ItemPedido.CotacaoMoeda = UltimoItemAlterado.CotacaoMoeda;
            }
        }

        public void AtribuirQuantidadeDoProduto(Produto produto, decimal quantidade)
        {
            AtribuirQuantidadeDoProduto(produto, quantidade, true);
        }

        /// <summary>
        /// Grade V3 products are skipped. The product must already have an ItemCatalogo. An
        /// unchanged quantity exits early only when validation is requested. After the quantity is
        /// set, the item's order position is assigned and the fallback store is updated. Only a
        /// zero quantity goes on to discard suggestions and recompute the first price, raising
        /// ItemCatalogoAtualizado if that price changed.
        /// </summary>
        private void AtribuirQuantidadeDoProduto(Produto produto, decimal quantidade, bool validarSeQuantidadeSofreuModificacao)
        {
            if (produto.UsaGradeV3())
                return;

            var itemCatalogo = ObterItemCatalogo(produto);

            if (quantidade == itemCatalogo.ItemPedido.Quantidade && validarSeQuantidadeSofreuModificacao)
            {
                return;
            }

            itemCatalogo.ItemPedido.Quantidade = quantidade;
            _atribuirOrdemAoItemPedidoUsecase.Executar(_pedido.Itens, _itensCatalogo, itemCatalogo.ItemPedido);
            GravarItemsFallback();

            if (quantidade != 0)
                return;

            ZerarSugestoes(itemCatalogo);
            CalcularPrecoDoItemPelaPrimeiraVezEInvocarItemCatalogoAtualizado(itemCatalogo);
        }

        /// <summary>
        /// The suggestion check depends on the loading mode: on demand uses the PossuiSugestoes
        /// flag, otherwise the loaded list.
        /// </summary>
        private void ZerarSugestoes(ItemCatalogo itemCatalogo)
        {
            bool possuiSugestoes = _deveCarregarSugestoesDeDescontosSobDemanda
                ? itemCatalogo.PossuiSugestoes
                : itemCatalogo.Sugestoes.Any();

            if (!possuiSugestoes)
                return;

            itemCatalogo.Sugestoes = new List<RegraAvaliada>();
            SugestoesZeradas?.Invoke(this, itemCatalogo);
        }

        /// <summary>
        /// Negative suggested quantities are stored as 0, so -2 becomes 0. Policies are then
        /// applied synchronously on the calling thread before the view callback runs.
        /// </summary>
        public void AplicarQuantidadeSugerivelAoProduto(Produto produto, decimal quantidadeSugerivel,
            Action<ItemCatalogo, object> atualizarProduto, object view)
        {
            var itemCatalogo = CriarOuObterItemCatalogo(produto);
            itemCatalogo.ItemPedido.Quantidade = quantidadeSugerivel >= 0 ? quantidadeSugerivel : 0;
            GravarItemsFallback();
            AplicarPoliticasNosItensDoCatalogo();
            atualizarProduto?.Invoke(itemCatalogo, view);
        }

        /// <summary>
        /// Builds a copy of the order for calculations: the duplicate rule decides which stored
        /// items are kept, then every catalog item with quantity above zero is added without
        /// touching the database.
        /// </summary>
        private Pedido ObterPedidoSincronizadoParaAplicarPoliticas()
        {
            var pedido = ObterPedidoSincronizadoParaAplicarPoliticasConsiderandoPermissaoDeItensDuplicados();
            AdicionarNoPedidoItensComQuantidadeDefinida(pedido);
            return pedido;
        }

        public Pedido ObterPedidoParaCalcularSaldoFlex()
        {
            return ObterPedidoSincronizadoParaAplicarPoliticas();
        }

        private Pedido ObterPedidoSincronizadoParaAplicarPoliticasConsiderandoPermissaoDeItensDuplicados()
        {
            if (PermiteDuplicarItensNoPedido())
                return ObterPedidoSincronizadoParaAplicarPoliticasComPermissaoDeItensDuplicados();

            return ObterPedidoSincronizadoParaAplicarPoliticasSemPermissaoDeItensDuplicados();
        }

        /// <summary>
        /// Stored items are kept only for products with no catalog entry, because the catalog's
        /// version replaces them. If product 7 has a catalog entry at zero, its stored item is left
        /// out, and the next step adds nothing for it.
        /// </summary>
        private Pedido ObterPedidoSincronizadoParaAplicarPoliticasSemPermissaoDeItensDuplicados()
        {
            var itens = _pedido.Itens.ToList();
            var pedido = (Pedido)_pedido.CloneIgnorandoItens();
            AdicionarItensNoPedidoSeNaoExistiremNoCatalogo(pedido, itens);

            return pedido;
        }

        private void AdicionarItensNoPedidoSeNaoExistiremNoCatalogo(Pedido pedido, List<ItemPedido> itens)
        {
            foreach (ItemPedido item in itens)
            {
                if (VerificarSeCodigoDoProdutoNaoExisteNosItensDoCatalogo(item.ProdutoID))
                {
                    pedido.AdicionarItemSemGravarNoBancoDeDados(item);
                }
            }
        }

        private bool VerificarSeCodigoDoProdutoNaoExisteNosItensDoCatalogo(int produtoId) =>
            !VerificarSeCodigoDoProdutoExisteNosItensDoCatalogo(produtoId);

        private bool VerificarSeCodigoDoProdutoExisteNosItensDoCatalogo(int produtoId) =>
            _itensCatalogo.ContainsKey(produtoId);

        /// <summary>
        /// With duplicates allowed, all stored items remain and catalog items are added alongside
        /// them.
        /// </summary>
        private Pedido ObterPedidoSincronizadoParaAplicarPoliticasComPermissaoDeItensDuplicados()
        {
            return (Pedido)_pedido.Clone();
        }

        /// <summary>
        /// A failure is logged and swallowed, and items added before it stay, so the copy can be
        /// incomplete without the caller knowing.
        /// </summary>
        private void AdicionarNoPedidoItensComQuantidadeDefinida(Pedido pedido)
        {
            try
            {
                foreach (var itemCatalogo in BuscarItensAdicionados())
                {
                    pedido.AdicionarItemSemGravarNoBancoDeDados(itemCatalogo.ItemPedido);
                }
            }
            catch (System.Exception e)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException("Falha ao adicionar no pedido itens com quantidade definida.", e));
            }
        }

        /// <summary>
        /// Applies discount policies to a synchronized copy of the order and writes the
        /// recalculated items and their suggestions back into the catalog by product ID. The token
        /// is checked between every step, so cancellation stops the run partway, with some items
        /// possibly already replaced. Item events are raised only when requested, choosing the
        /// Android or other event by platform; PoliticasAtualizadas is raised once at the end.
        /// </summary>
        public void AplicarPoliticasNosItensDoCatalogo(bool invocarItemCatalogoAtualizado = false, CancellationToken token = default)
        {
            var pedido = ObterPedidoSincronizadoParaAplicarPoliticas();
            token.ThrowIfCancellationRequested();
            var atualizarPoliticasDeDescontoEObterSugestoesDoPedido =
                AtualizarPoliticasDeDescontoEObterSugestoesDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            token.ThrowIfCancellationRequested();
            var (pedidoAtualizado, itensComSugestoes) = atualizarPoliticasDeDescontoEObterSugestoesDoPedido
                .Executar(pedido);
            token.ThrowIfCancellationRequested();

            var itensDoPedido = ObterItensQueEstaoNaTela(pedidoAtualizado);
            foreach (var itemPedido in itensDoPedido)
            {
                token.ThrowIfCancellationRequested();
                if (_itensCatalogo.ContainsKey(itemPedido.ProdutoID))
                {
                    var itemCatalogo = _itensCatalogo[itemPedido.ProdutoID];
                    token.ThrowIfCancellationRequested();
                    itemCatalogo.ItemPedido = (ItemPedido)itemPedido;
                    itemCatalogo.Sugestoes = itensComSugestoes[itemPedido];

                    if (invocarItemCatalogoAtualizado)
                    {
                        CancelarAsyncTasksVencidas(itemCatalogo.Produto);
                        token.ThrowIfCancellationRequested();
                        if(DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            QuantidadeItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
                        }
                        else
                        {
                            ItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
                        }
                        token.ThrowIfCancellationRequested();
                    }
                }
            }

            PoliticasAtualizadas?.Invoke(this, new PoliticasAtualizadasEventArgs(pedidoAtualizado));
        }

        /// <summary>
        /// Model-based counterpart of policy application. With duplicates allowed, only model items
        /// with a negative ID are mapped back. Each matching entry gets its converted item and the
        /// PossuiSugestoes flag, and an update event is always raised. Requires _modeloPedido.
        /// </summary>
        public void AplicarPoliticasNosItensDoCatalogoUsandoModelo()
        {
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();

            var itensDoModelo = PermiteDuplicarItensNoPedido()
                ? _modeloPedido.Itens.Where(x => x.Id < 0).ToList()
                : _modeloPedido.Itens;

            foreach (var itemModelo in itensDoModelo)
            {
                if (_itensCatalogo.TryGetValue(itemModelo.Produto.Id, out var itemCatalogo))
                {
                    itemCatalogo.ItemPedido = Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaItemPedido(itemModelo, _pedido.EmpresaID, obterUrlDaImagemDoProduto);
                    itemCatalogo.PossuiSugestoes = itemModelo.SugestaoDeDescontos.Any();

                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        QuantidadeItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
                    }
                    else
                    {
                        ItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
                    }
                }
            }
        }

        /// <summary>
        /// With duplicates allowed only new records come from the catalog, so stored items are not
        /// written onto catalog entries for the same product.
        /// </summary>
        private List<IItemPedido> ObterItensQueEstaoNaTela(IPedido pedido)
        {
            if (PermiteDuplicarItensNoPedido())
                return pedido.Itens.Where(VerificarSeItemEstaApenasNoCatalogo).ToList();

            return pedido.Itens;
        }

        private bool VerificarSeItemEstaApenasNoCatalogo(IItemPedido itemPedido) => itemPedido.IsNovoRegistro();


        /// <summary>
        /// Runs the synchronous version off the calling thread; the same token cancels both the
        /// scheduled work and the steps inside it.
        /// </summary>
        public async Task AplicarPoliticasNosItensDoCatalogoAsync(bool invocarItemCatalogoAtualizado = false, CancellationToken token = default)
        {
            await AppTask.Run(() =>
            {
                AplicarPoliticasNosItensDoCatalogo(invocarItemCatalogoAtualizado, token);
            }, token);
        }


        /// <summary>
        /// The product is looked up in the current results by aggregator ID, falling back to the
        /// item's product ID, so it must be among them. Grade items are replaced with the model's
        /// items for the item's group when a model is given and the item has a snapshot.
        /// </summary>
        public void DefinirItemPedido(ItemPedido itemPedido, ModeloPedido modeloPedido = null)
        {
            var produto = BuscarProduto(itemPedido.ProdutoAgregadorId ?? itemPedido.ProdutoID);
            var itemCatalogo = CriarOuObterItemCatalogo(produto);
            itemCatalogo.ItemPedido = itemPedido;

            if (modeloPedido != null && itemPedido.ProdutoGradeSnapshotID is not null)
            {
                var modeloItens = modeloPedido.ItensDeGrade(itemPedido.GrupoGrades);
                var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
                var itens = modeloItens.Select(item =>
                    Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaItemPedido(
                        item, itemPedido.EmpresaID, obterUrlDaImagemDoProduto)).ToList();
                itemCatalogo.ItensGrade = itens;
            }

            _itensCatalogo[produto.ID] = itemCatalogo;

            // A table change since the last item flags every zero-quantity entry so its first
            // price is recomputed on next access. A last item on table 3 and a new one on table 4
            // trigger it, as does a first item when UltimoItemAlterado is null.
            if (UltimoItemAlterado?.TabelaPrecoID != itemPedido.TabelaPrecoID)
            {
                MarcarParaRecalculoItensDoCatalogoComQuantidadeZerada();
            }

            UltimoItemAlterado = itemPedido;
            GravarItemsFallback();
        }

        /// <summary>
        /// Only sets the flag; CriarOuObterItemCatalogo performs the recalculation when the entry
        /// is next requested.
        /// </summary>
        private void MarcarParaRecalculoItensDoCatalogoComQuantidadeZerada()
        {
            foreach (var itemCatalogo in BuscarItensDoCatalogoComQuantidadeZero())
            {
                itemCatalogo.RecalcularPrecoInicial = true;
            }
        }

        public void CancelarOperacaoRapida()
        {
            MatarTimeoutOperacaoRapida();
        }

        /// <summary>
        /// Stops and disposes the timer and drops the reference, so a later call does nothing.
        /// </summary>
        private void MatarTimeoutOperacaoRapida()
        {
            if (_timerOperacaoRapida != null)
            {
                if (_timerOperacaoRapida.Enabled)
                {
                    _timerOperacaoRapida.Stop();
                }

                _timerOperacaoRapida.Dispose();
                _timerOperacaoRapida = null;
            }
        }

        /// <summary>
        /// Any exception while scanning the order's items is treated as the product not being in
        /// the order.
        /// </summary>
        public bool ProdutoJaAdicionado(IProduto produto)
        {
            try
            {
                return _pedido.Itens.ToList()
                    .Any(i => i.ProdutoID == produto.ID);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public decimal QuantidadeProdutoJaAdicionado(IProduto produto)
        {
            var pedidoEntity = new PedidoEntity(_pedido);
            return pedidoEntity.QuantidadeProdutoJaAdicionado(produto);
        }

        public bool ProdutoJaComprado(int produtoID)
        {
            return ProdutosJaComprados.ContainsKey(produtoID);
        }

        /// <summary>
        /// A deferred query over the live map: every enumeration sees the current quantities and
        /// order.
        /// </summary>
        public IEnumerable<ItemCatalogo> BuscarItensAdicionados()
        {
            return _itensCatalogo.Values.Where(v =>
                v.ItemPedido.Quantidade > 0).OrderBy(x => x.ItemPedido.Ordem);
        }

        public IEnumerable<ItemCatalogo> BuscarItensDoCatalogoComQuantidadeZero()
        {
            return _itensCatalogo.Values.Where(v =>
                v.ItemPedido.Quantidade == 0);
        }

        public IPedido ObterPedidoAtualizadoParaSugestoes()
        {
            return ObterPedidoSincronizadoParaAplicarPoliticas();
        }

        public async Task<IPedido> ObterPedidoAtualizadoParaSugestoesAsync()
        {
            return await AppTask.Run(() => ObterPedidoAtualizadoParaSugestoes());
        }

        /// <summary>
        /// Policies are applied first without item events, then a fresh synchronized order is built
        /// from the updated catalog.
        /// </summary>
        public async Task<IPedido> ObterPedidoParaEdicaoDoItemDoCatalogoAsync()
        {
            await AplicarPoliticasNosItensDoCatalogoAsync();
            return await ObterPedidoAtualizadoParaSugestoesAsync();
        }

        #endregion

        #region Pedido

        /// <summary>
        /// On Android, or when asked, the model is converted onto _pedido and saved with its items
        /// in one transaction. Otherwise catalog items are saved or collected as new, items zeroed
        /// in the catalog are removed, new items are added, and discounts are recalculated for the
        /// whole order before saldo flex values are set and every item and the order are saved. The
        /// recalculation must come after the additions so new items receive their discounts.
        /// </summary>
        public void Salvar(bool salvarComModelo = false)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android || salvarComModelo)
            {
                var pedidoConvertido = Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaPedido(_modeloPedido, _pedido);
                pedidoConvertido.SalvarPedidoEItensEmTransacao();
                return;
            }

            var calcularAliquotaUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var itensNovos = new List<ItemCatalogo>();
            SalvarItem(_temAcessoAoRecursoDeConfiguracaoSt, calcularAliquotaUsecase, itensNovos);
            ExcluirItensRemovidosDoCatalogo();

            _pedido.AdicionarItens(itensNovos);
            var pedido = (Pedido)_atualizarPoliticasDeDescontoDoPedido.Executar(_pedido);

            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedido);

            foreach (var item in pedido.Itens)
            {
                item.Salvar();
            }

            pedido.Salvar();
        }

        /// <summary>
        /// New records are only collected, getting the ST rate first when the ST beta is on;
        /// existing records are saved immediately.
        /// </summary>
        private void SalvarItem(
            bool temAcessoAoRecursoDeConfiguracaoDeSt,
            CalcularAliquotaDeSTUsecase calcularAliquotaUsecase,
            List<ItemCatalogo> itensNovos)
        {
            foreach (var itemCatalogo in BuscarItensAdicionados())
            {
                if (itemCatalogo.ItemPedido.IsNovoRegistro())
                {
                    if (temAcessoAoRecursoDeConfiguracaoDeSt)
                    {
                        CalcularAliquotaDeSt(calcularAliquotaUsecase, itemCatalogo);
                    }

                    itensNovos.Add(itemCatalogo);
                    continue;
                }

                itemCatalogo.ItemPedido.Salvar();
            }
        }

        /// <summary>
        /// Skipped when duplicates are allowed. The removal list is materialized first because
        /// removing from _pedido.Itens while enumerating it would break the enumeration.
        /// </summary>
        private void ExcluirItensRemovidosDoCatalogo()
        {
            if (PermiteDuplicarItensNoPedido())
                return;

            var itensRemovidosDoCatalogo = ObterItensRemovidosDoCatalogo().ToList();
            foreach (var itemRemovidoDoCatalogo in itensRemovidosDoCatalogo)
            {
                _pedido.ExcluirItem(itemRemovidoDoCatalogo);
                _pedido.RemoverItemSemGravarNoBancoDeDados(itemRemovidoDoCatalogo);
            }
        }

        /// <summary>
        /// Only items whose product has a catalog entry at zero count; items for products never
        /// opened in the catalog are kept.
        /// </summary>
        private bool ItemFoiRemovidoDoCatalogo(ItemPedido item) =>
            _itensCatalogo.TryGetValue(item.ProdutoID, out var itemCatalogo) &&
            itemCatalogo.ItemPedido.Quantidade == decimal.Zero;

        private IEnumerable<ItemPedido> ObterItensRemovidosDoCatalogo() =>
            _pedido.Itens.Where(ItemFoiRemovidoDoCatalogo);

        /// <summary>
        /// The calculated ST rate is written to both the product and the item, along with the ST
        /// configuration ID used.
        /// </summary>
        private void CalcularAliquotaDeSt(CalcularAliquotaDeSTUsecase calcularAliquotaUsecase, ItemCatalogo itemCatalogo)
        {
            var calculoAliquotaST =
                calcularAliquotaUsecase.Executar(_pedido, itemCatalogo.ItemPedido, false);

            itemCatalogo.Produto.ST = calculoAliquotaST.AliquotaST;
            itemCatalogo.ItemPedido.ST = calculoAliquotaST.AliquotaST;
            itemCatalogo.ItemPedido.ConfiguracaoICMSSTID = calculoAliquotaST.ConfiguracaoICMSSTID;
        }

        /// <summary>
        /// Checks stock only when the Representada controls stock and the integration configuration
        /// blocks products without stock; the first item without enough balance returns false.
        /// </summary>
        public bool ValidarSaldoDisponivel()
        {
            if (_representada.ControlarEstoque && Sessao.sessao.ConfiguracaoIntegracao != null &&
                Sessao.sessao.ConfiguracaoIntegracao.BloquearProdutosSemEstoque)
            {
                foreach (var itemCatalogo in BuscarItensAdicionados())
                {
                    if (!itemCatalogo.Produto.SaldoDisponivel(itemCatalogo.ItemPedido.Quantidade))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Saldo flex values are assigned on a synchronized copy, so the stored order is not
        /// changed by the check.
        /// </summary>
        public bool ValidarSaldoFlex(ISaldoFlexInsuficientePresenter presenter)
        {
            var pedido = ObterPedidoParaCalcularSaldoFlex();
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedido);
            return ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase.Executar(presenter, pedido);
        }

        /// <summary>
        /// An order without a payment condition (ID 0) always passes. The chain reports problems to
        /// a presenter, which shows its message when it holds an error, and then false is returned.
        /// </summary>
        public bool ValidarValorMinimoCondicaoPagamento()
        {
            if (_pedido.CondicaoPagamentoID == 0) return true;

            var pedido = ObterPedidoSincronizadoParaAplicarPoliticas();

            var presenter = new ValidarValorMinimoPresenterShared(_modalValorMinimoPresenter);
            var validarValorMinimoChain = ValidarValorMinimoNaAlteracaoDeItemUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID, presenter);

            validarValorMinimoChain.Executar(pedido.CondicaoPagamentoID, pedido.Itens.ToList<IItemPedido>(), null);

            if (presenter.PossuiErro())
            {
                presenter.MostrarMensagemDeErro();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the synchronized copy so unsaved catalog quantities count toward the check.
        /// </summary>
        public (bool erro, string message) ValidarBloqueioDeItensComRentabilidadeRuim()
        {
            var pedido = ObterPedidoSincronizadoParaAplicarPoliticas();
            return _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase.Executar(pedido);
        }

        /// <summary>
        /// Converts the working model with no base order and checks only its items; requires
        /// _modeloPedido.
        /// </summary>
        public bool ValidarBloqueioDeVendaQuandoTabelaDePrecoZerada()
        {
            var pedido = Core.Pedidos.Modelo.Helpers.Helper.ConverterDoModeloParaPedido(_modeloPedido, (Pedido)null);
            return _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase.Executar(pedido.Itens);
        }

        #endregion

        #region Fallback
        public void GravarItemsFallback()
        {
            _mecanismoDeFallback.GravarItemsFallback(_pedido, _itensCatalogo, _context);
        }
        #endregion

        #region Cache
        public ImagemDTO BuscarImagemProduto(Produto produto)
        {
            return _imagemProdutoHelper.BuscarImagemProduto(_representada.ID, produto);
        }

        public bool CatalogoPossuiImagens()
        {
            return _imagemProdutoHelper.PossuiImagemProduto();
        }
        #endregion

        #region Métodos Abstratos

        public override bool PermiteAdicionar() => false;
        public override bool PermiteEditar() => false;
        #endregion

        #region Helpers

        /// <summary>
        /// With a limit of 50, 49 results give true and 50 give false; with the default limit of 0
        /// it is always false.
        /// </summary>
        public bool NaoAtingiuLimiteDeRegistros() => RegistrosAtuais.Count < LimiteDeRegistros;

        public int LimiteDeRegistros { get; }

        public InformacoesDeReposicao ObterInformacoesDeReposicao(Produto produto) =>
            ObterInformacoesDeReposicao(produto.ID);

        /// <summary>
        /// Products with no purchase record are hidden. A recorded purchase of 3 shows "Comprou 3"
        /// followed by a line break in Listagem view or " - " otherwise, then the humanized date. A
        /// recorded quantity of zero is shown with an empty message.
        /// </summary>
        public InformacoesDeReposicao ObterInformacoesDeReposicao(int produtoId)
        {
            var informacoesDeReposicao = new InformacoesDeReposicao { Exibir = true };

            if (EhProdutoExibivelEmReposicao(produtoId))
            {
                var(dataDaCompra, quantidade) = ProdutosJaComprados[produtoId];

                if (quantidade == decimal.Zero)
                {
                    informacoesDeReposicao.Mensagem = string.Empty;
                }
                else
                {
                    informacoesDeReposicao.Mensagem = $"Comprou {quantidade}" +
                        (TipoVisualizacao == TipoVisualizacaoCatalogo.Listagem ? "\n" : " - ") +
                            Formatar.HumanizarData(dataDaCompra);
                }
            }
            else
            {
                informacoesDeReposicao.Mensagem = string.Empty;
                informacoesDeReposicao.Exibir = false;
            }

            return informacoesDeReposicao;
        }

        private bool EhProdutoExibivelEmReposicao(int produtoId) => ProdutosJaComprados.ContainsKey(produtoId);

        /// <summary>
        /// Requires the product to carry a HeaderDoCatalogo, which only the Promoções and Destaques
        /// searches set.
        /// </summary>
        public string FormatarQuantidadesDeDiasParaTerminarPolitica(Produto produto)
        {
            return $"Termina {Formatar.HumanizarData(produto.HeaderDoCatalogo.DataFinal)}";
        }

        /// <summary>
        /// Counts products in the current results sharing this product's header name. A count of 1
        /// uses the singular form, and the word is "promoção" on the Promoções tab and "destaque"
        /// otherwise.
        /// </summary>
        public string FormatarQuantidadeDeProdutosDaPolitica(Produto produto)
        {
            int quantidadeDeProdutosDaPolitica =
                RegistrosAtuais.Count(p => p.HeaderDoCatalogo.Nome == produto.HeaderDoCatalogo.Nome);
            string descricao = AbaSelecionada == TipoDaAbaSelecionadaCatalogo.Promocoes ? "promoção" : "destaque";

            return quantidadeDeProdutosDaPolitica == 1
                ? $"{quantidadeDeProdutosDaPolitica} produto em {descricao}"
                : $"{quantidadeDeProdutosDaPolitica} produtos em {descricao}";
        }

        public bool IsAbaPromocoes()
        {
            return AbaSelecionada == TipoDaAbaSelecionadaCatalogo.Promocoes;
        }

        public bool IsAbaDestaque()
        {
            return AbaSelecionada == TipoDaAbaSelecionadaCatalogo.Destaques;
        }

        /// <summary>
        /// Returns the product's position in the current results by ID, or -1 when absent.
        /// </summary>
        public int ObterIndiceDoProduto(Produto produto)
        {
            for (int i = 0; i < RegistrosAtuais.Count; i++)
            {
                var p = RegistrosAtuais.ElementAt(i);
                if (produto.ID == p.ID) return i;
            }

            return -1;
        }
        /// <summary>
        /// Items whose Produto is not a Produto are ignored. The quantity is set without the
        /// unchanged check, so the zero-quantity handling runs even when the value did not change.
        /// On Android, products not of Tipo "A" also update the model, and on-demand suggestion
        /// loading uses the model path and stops; all other cases run full policy application with
        /// item events.
        /// </summary>
        public async Task NotificarRetornoDaTelaDeEdicaoDeItemDePedidoAsync(ItemPedido itemPedidoEditado)
        {
            if (itemPedidoEditado.Produto is not Produto produto)
                return;

            await AppTask.Run(async () =>
            {
                AtribuirQuantidadeDoProduto(produto, itemPedidoEditado.Quantidade, false);
                if(DeviceInfo.Platform == DevicePlatform.Android)
                {
                    if (produto.Tipo != "A")
                    {
                        AtribuirQuantidadeDoProdutoModelo(produto, itemPedidoEditado, itemPedidoEditado.Quantidade);
                    }
                    if(_deveCarregarSugestoesDeDescontosSobDemanda)
                    {
                        AplicarPoliticasNosItensDoCatalogoUsandoModelo();
                        return;
                    }
                }
                await AplicarPoliticasNosItensDoCatalogoAsync(true);
            });
        }

        /// <summary>
        /// Detaches the relay handler and drops the inner controller, so the later calls that use
        /// it through ?. do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_exibicaoInicialController != null)
            {
                _exibicaoInicialController.ItemCatalogoAtualizado -= ExibicaoInicialControllerOnItemCatalogoAtualizado;
                _exibicaoInicialController = null;
            }
        }

        /// <summary>
        /// Requires an existing ItemCatalogo. When the item is already in the model, a positive
        /// quantity rebuilds it with the quantity converted for its grade, and zero or less removes
        /// it. Otherwise zero or less changes nothing, not even the catalog quantity, and a
        /// positive quantity adds a new model item. Its discounts come from the product's applied
        /// rules and are marked as moving saldo flex, and its table comes from the item's table and
        /// product IDs.
        /// </summary>
        public void AtribuirQuantidadeDoProdutoModelo(Produto produto, ItemPedido itemPedido, decimal proximaQuantidade)
        {
            var itemCatalogo = ObterItemCatalogo(produto);

            if (_modeloPedido.Itens.Any(item => item.Id == itemPedido.ID))
            {
                var itemModelo = _modeloPedido.ObterItemEIndicePorId(itemPedido.ID).itemPedido;
                if (itemModelo.ExisteNoModeloPedido)
                {
                    if (proximaQuantidade > 0)
                    {
                        var quantidadeObtida = Core.Pedidos.Modelo.Helpers.Helper.ObterQuantidade(
                            proximaQuantidade, itemPedido.QuantidadeGradeString, itemPedido.VersaoGrade);
                        _modeloPedido = new ModeloPedidoBuilder(_modeloPedido, itemModelo)
                            .AlterarQuantidadeDoItem(quantidadeObtida)
                            .Build().Item1;
                    }
                    else
                    {
                        _modeloPedido = _modeloPedido.RemoverItem(itemModelo.Id);
                    }

                    itemCatalogo.ItemPedido.Quantidade = proximaQuantidade;
                    return;
                }
            }

            if (proximaQuantidade <= 0)
                return;

            var configuracaoIcmsSt = ObterConfiguracaoIcmsStModelo(produto);
            var descontos = produto.RegrasAplicadas.Select(regra =>
                new Desconto(regra.ID, regra.Escalonamento.First().Desconto, movimentaSaldoFlex: true)).ToArray();
            var quantidade = Core.Pedidos.Modelo.Helpers.Helper.ObterQuantidade(proximaQuantidade,
                itemPedido.QuantidadeGradeString, itemPedido.VersaoGrade);
            var modeloProduto = CriarModeloProduto(produto);
            var produtoAgregador = Core.Pedidos.Modelo.Helpers.Helper.ObterProdutoAgregador(itemPedido.ProdutoAgregadorId, _produtoGateway);
            var modeloTabelaPreco = Core.Pedidos.Modelo.Helpers.Helper.ObterModeloTabelaPreco(
                _tabelaPrecoGateway, _produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, itemPedido.ProdutoID);

            var (modeloPedido, _) = _modeloPedido.AdicionarOuAtualizarItem(
                itemPedido.ID,
                modeloProduto,
                produto.ID,
                modeloTabelaPreco,
                1.0m,
                quantidade,
                Array.Empty<decimal>(),
                descontos,
                Array.Empty<Desconto>(),
                produto.Moeda,
                itemPedido.PrecoFinal,
                produto.IPI,
                produto.TipoIPI,
                _temAcessoAoRecursoDeSaldoFlex,
                string.Empty,
                itemPedido.Ordem,
                produto.PrecoMinimo,
                _temAcessoAoRecursoDeConfiguracaoSt,
                produto.ST,
                itemPedido.ProdutoGradeSnapshotID,
                itemPedido.GrupoGrades,
                produtoAgregador?.Codigo,
                produtoAgregador?.Nome,
                configuracaoIcmsSt,
                _pedido.Cliente.Suframa,
                itemPedido.CategoriaId);

            _modeloPedido = modeloPedido;
            itemCatalogo.ItemPedido.Quantidade = proximaQuantidade;
        }

        /// <summary>
        /// Copies the product's fields into the model's product; a missing stock balance becomes 0.
        /// </summary>
        private ModeloProduto CriarModeloProduto(Produto produto)
        {
            return new ModeloProduto(
                produto.ID,
                produto.Codigo,
                produto.Nome,
                produto.Unidade,
                produto.Multiplo,
                produto.PesoDimensoesUnitario,
                produto.PesoBruto,
                produto.IPI,
                produto.TipoIPI,
                produto.ST,
                produto.Altura,
                produto.Largura,
                produto.Comprimento,
                produto.PrecoTabela,
                produto.SaldoEstoque.GetValueOrDefault(),
                produto.Tipo,
                produto.ProdutoAgregadorId,
                produto.PrecosEspecificos,
                produto.Observacao,
                produto.VersaoGrade);
        }

        /// <summary>
        /// No fiscal segment is passed, and a product without an NCM uses 0. When no configuration
        /// is found the result is null.
        /// </summary>
        private ConfiguracaoIcmsSt? ObterConfiguracaoIcmsStModelo(Produto produto)
        {
            var configuracaoIcmsStUsecase = _obterConfiguracaoIcmsstUsecase;

            int? segmentoFiscalId = null;
            int ncmId = produto.NCMID ?? 0;

            var configuracaoIcmsSt = configuracaoIcmsStUsecase.Executar(
                segmentoFiscalId,
                ncmId,
                _pedido.ClienteEstado,
                _pedido.Cliente.ExcecaoFiscalID);

            if (configuracaoIcmsSt is null)
                return default;

            return Core.Pedidos.Modelo.Helpers.Helper.ConverterParaConfiguracaoIcmsStModelo(configuracaoIcmsSt);
        }

        /// <summary>
        /// On Android the view model reads totals from the working model and the given order is not
        /// used; elsewhere subtotal and saldo flex come from that order.
        /// </summary>
        public void AtualizarDadosDaViewModel(CatalogoProdutosViewModel viewModel, IPedido pedido)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                viewModel.AtualizarDadosComModelo(_modeloPedido);
                return;
            }

            viewModel.AtualizarSubtotal(pedido);
            viewModel.AtualizarSaldoFlex(pedido);
        }

        public void AtualizarDadosDaViewModel(CatalogoProdutosViewModel viewModel)
        {
            viewModel.AtualizarDadosComModelo(_modeloPedido);
        }

        /// <summary>
        /// Sets the quantity, order position and fallback store without the unchanged-quantity
        /// check, the grade V3 skip or the zero-quantity handling of AtribuirQuantidadeDoProduto.
        /// </summary>
        public void AtualizarDadosDoItem(ItemCatalogo itemCatalogo, decimal quantidade)
        {
            itemCatalogo.ItemPedido.Quantidade = quantidade;
            _atribuirOrdemAoItemPedidoUsecase.Executar(_pedido.Itens, _itensCatalogo, itemCatalogo.ItemPedido);
            GravarItemsFallback();
        }

        #endregion
    }
}
