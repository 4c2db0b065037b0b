/*
 * Binds a product catalog list to the RecyclerView: the product list is loaded from the
 * controller, and each bind fills a holder with name, code, quantity, price, stock, profitability,
 * image, unit, grade, restock and promotion data taken from the controller's catalog item for that
 * product. The controller's two update events arrive off the list's flow and are marshalled onto
 * the UI thread; a quantity change patches only the price, suggestions, stock colors and
 * profitability icon of the holder that is on screen. With optimized loading on, binds made while
 * the list scrolls show a skeleton instead, and AtualizarPosicoes later fills those holders once a
 * visible range is known. When the RecyclerView's adapter is a SectionedGridRecyclerViewAdapter
 * wrapping this one, positions are converted between product indexes and list positions that
 * include section headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using App.Droid.Presenters;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using Core.CasasDecimais;
using Core.Empresas;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Produtos;
using Core.Produtos.Imagens;

namespace App.Droid.Produtos
{
    /// <summary>
    /// Adapter whose item IDs are product IDs and whose holders are ItemDoCatalogoViewHolder
    /// instances created from a layout resource chosen at runtime.
    /// </summary>
    public class CatalogoProdutosAdapter : RecyclerView.Adapter
    {
        private readonly CatalogoProdutos _catalogoActivity;
        private readonly CatalogoProdutosController _catalogoController;
        private readonly DeterminarRentabilidadeDoItemUsecase _determinarRentabilidadeDoItemUsecase;
        private readonly VisibilidadeRentabilidadePresenter _visibilidadeRentabilidadePresenter;
        /// <summary>
        /// When true, OnBindViewHolder shows a skeleton instead of real data while
        /// _rolagemEstaParada is false.
        /// </summary>
        private readonly bool _deveUtilizarCarregamentoOtimizadoDoCatalogo;
        /// <summary>
        /// Receives the item quantity and the product's stock, in that order, and answers whether
        /// the stock covers the quantity; it drives the warning colors.
        /// </summary>
        private readonly Func<decimal, decimal, bool> _verificarSeProdutoPossuiEstoqueDisponivel;
        private readonly Func<Produto, decimal> _obterEstoqueDoProduto;

        /// <summary>
        /// Layout resource inflated by OnCreateViewHolder; a change only affects holders created
        /// after it.
        /// </summary>
        private int _layoutDosItensDoCatalogo;
        private List<Produto> _produtos;
        /// <summary>
        /// Selects between the listing layout's views and the grid layout's views in almost every
        /// Configurar step, so holders bound under one value use that value's view set.
        /// </summary>
        private bool _estaExibindoListagem;
        private readonly bool _temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada;
        private readonly ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase;
        /// <summary>
        /// Starts as true so the first binds, made before any scroll, fill real data rather than
        /// skeletons.
        /// </summary>
        private bool _rolagemEstaParada = true;
        public CatalogoProdutosAdapter(CatalogoProdutos catalogoActivity, CatalogoProdutosController catalogoController,
            int layoutDosItensDoCatalogo, bool deveUtilizarCarregamentoOtimizadoDoCatalogo,
            Func<decimal, decimal, bool> verificarSeProdutoPossuiEstoqueDisponivel, Func<Produto, decimal> obterEstoqueDoProduto,
            bool estaExibindoListagem, bool temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada,
            ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase)
        {
            // Stable IDs come from GetItemId, which returns the product ID, so the products in
            // _produtos are expected to have distinct IDs.
            HasStableIds = true;

            _catalogoActivity = catalogoActivity;
            _catalogoController = catalogoController;
            _estaExibindoListagem = estaExibindoListagem;
            _layoutDosItensDoCatalogo = layoutDosItensDoCatalogo; 
            _deveUtilizarCarregamentoOtimizadoDoCatalogo = deveUtilizarCarregamentoOtimizadoDoCatalogo;
            
            // One presenter is shared by every row; DeterminarRentabilidadeDoItem repoints it at
            // the row's icon before each run of the use case.
            _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(null, false, false);
            _determinarRentabilidadeDoItemUsecase = DeterminarRentabilidadeDoItemUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _visibilidadeRentabilidadePresenter);
            
            // Both handlers call RunOnUiThread, so the controller may raise these events from any
            // thread.
            _catalogoController.ItemCatalogoAtualizado += CatalogoControllerOnItemCatalogoAtualizado;
            _catalogoController.QuantidadeItemCatalogoAtualizado += CatalogoControllerOnQuantidadeItemCatalogoAtualizado;
            
            // The adapter reports zero items until CarregarProdutos replaces this empty list.
            _produtos = new List<Produto>(0);

            _verificarSeProdutoPossuiEstoqueDisponivel = verificarSeProdutoPossuiEstoqueDisponivel;
            _obterEstoqueDoProduto = obterEstoqueDoProduto;
            _temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada = temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada;
            _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase = validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase;
        }

        /// <summary>
        /// Only the field is changed: holders already created keep the flag they were built with,
        /// and bound rows keep their views until they are bound again.
        /// </summary>
        public void AtualizarValorExibindoListagem(bool valor)
        {
            _estaExibindoListagem = valor;
        }

        public void AtualizarLayoutDoProduto(int layoutDosItensDoCatalogo)
        {
            _layoutDosItensDoCatalogo = layoutDosItensDoCatalogo;
        }

        public override long GetItemId(int position)
        {
            return _produtos[position].ID;
        }

        /// <summary>
        /// Replaces the whole list with the controller's result; no notification is raised here, so
        /// the caller must notify the adapter for the list to redraw.
        /// </summary>
        public void CarregarProdutos()
        {
            _produtos = _catalogoController.BuscarTodosProdutos();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ItemDoCatalogoViewHolder(
                LayoutInflater.From(_catalogoActivity).Inflate(_layoutDosItensDoCatalogo, parent, false),
                _catalogoActivity, _catalogoController, this, _estaExibindoListagem, _temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada, _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase);
        }

        private void CatalogoControllerOnItemCatalogoAtualizado(object sender, ItemCatalogoAtualizadoEventArgs e)
        {
            // The full item refresh is delegated to the activity on the UI thread.
            _catalogoActivity.RunOnUiThread(() => { AtualizarItemDoCatalogo(e.ItemCatalogo); });
        }

        private void CatalogoControllerOnQuantidadeItemCatalogoAtualizado(object sender, ItemCatalogoAtualizadoEventArgs e)
        {
            _catalogoActivity.RunOnUiThread(() =>
            {
                // The controller gives the product's index in its own order, which must match
                // _produtos for the holder found to be the right row.
                var indiceDoProduto = _catalogoController.ObterIndiceDoProduto(e.ItemCatalogo.Produto);
                
                var itemViewHolder = ObterItemDoCatalogoViewHolder(indiceDoProduto);

                // A row that is not on screen has no holder and is skipped; its values are read
                // fresh on its next bind.
                if (itemViewHolder != null)
                {
                    itemViewHolder.PrecoView.Text = CamposDoItemDoPedido.PrecoLiquido
                        .ApresentarComMoeda(e.ItemCatalogo.ItemPedido.PrecoFinal, e.ItemCatalogo.Produto.Moeda);
                    
                    NotificarPresenterDeSugestoes(e.ItemCatalogo, itemViewHolder);

                    // Stock colors are only recomputed when the controller says stock is
                    // controlled, matching ConfigurarEstoque.
                    if (_catalogoController.ControlarEstoque())
                    {
                        var estoque = _obterEstoqueDoProduto(e.ItemCatalogo.Produto);
                        var produtoPossuiEstoqueDisponivel = _verificarSeProdutoPossuiEstoqueDisponivel(e.ItemCatalogo.ItemPedido.Quantidade, estoque);
                    
                        AtualizarViewHolderConformeEstoqueDisponivel(itemViewHolder, produtoPossuiEstoqueDisponivel);
                    }
                    
                    DeterminarRentabilidadeDoItem(itemViewHolder.IconeRentabilidadeView, e.ItemCatalogo.Produto,
                        _catalogoController.GetPedido().ConfiguracaoRentabilidadeID, e.ItemCatalogo.ItemPedido.PrecoFinal,
                        e.ItemCatalogo.ItemPedido.ProdutoPrecoTabela);
                }
            });
        }

        /// <summary>
        /// Maps a product index to a list position (adding section headers when the list uses a
        /// sectioned adapter) and returns the holder there, or null when that position has no bound
        /// holder or it is not an ItemDoCatalogoViewHolder.
        /// </summary>
        private ItemDoCatalogoViewHolder ObterItemDoCatalogoViewHolder(int indiceDoProduto)
        {
            if (_catalogoActivity._listagemCatalogo.GetAdapter() is SectionedGridRecyclerViewAdapter adapter)
            {
                indiceDoProduto = adapter.ConvertPositionToPositionConsideringSections(indiceDoProduto);
            }

            var itemViewHolder =
                _catalogoActivity._listagemCatalogo.FindViewHolderForAdapterPosition(indiceDoProduto) as
                    ItemDoCatalogoViewHolder;

            if (itemViewHolder != null)
                return itemViewHolder;

            return null;
        }

        /// <summary>
        /// The same boolean colors the stock warning, unit and quantity together: red for all three
        /// when stock is short, otherwise each gets its own fixed color.
        /// </summary>
        private static void AtualizarViewHolderConformeEstoqueDisponivel(ItemDoCatalogoViewHolder itemViewHolder,
            bool produtoPossuiEstoqueDisponivel)
        {
            itemViewHolder.AvisoEstoqueView.SetTextColor(produtoPossuiEstoqueDisponivel
                ? Color.ParseColor("#999999")
                : Color.Red);
            itemViewHolder.UnidadeView.SetTextColor(produtoPossuiEstoqueDisponivel
                ? Color.ParseColor("#999999")
                : Color.Red);
            itemViewHolder.QuantidadeView.SetTextColor(produtoPossuiEstoqueDisponivel
                ? Color.ParseColor("#3B3B3B")
                : Color.Red);
        }

        private void AtualizarItemDoCatalogo(ItemCatalogo itemCatalogo)
        {
            _catalogoActivity.AtualizarItemDoCatalogo(itemCatalogo);
        }

        public override int ItemCount
        {
            get { return _produtos.Count; }
        }

        /// <summary>
        /// Only stores the scroll state; holders bound as skeletons during the scroll are not
        /// redrawn by this call.
        /// </summary>
        public void AtualizarEstadoDaRolagem(bool rolagemEstaParada)
        {
            _rolagemEstaParada = rolagemEstaParada;
        }

        /// <summary>
        /// Walks list positions from posicaoInicial to posicaoFinal inclusive; a position that
        /// converts to -1 has no product behind it and is skipped. Nothing happens when the list's
        /// adapter is not a SectionedGridRecyclerViewAdapter.
        /// </summary>
        public void AtualizarPosicoes(int posicaoInicial, int posicaoFinal)
        {
            for (var i = posicaoInicial; i <= posicaoFinal; i++)
            {
                if (_catalogoActivity._listagemCatalogo.GetAdapter() is SectionedGridRecyclerViewAdapter adapter)
                {
                    var position = adapter.ConvertPositionToPositionWithoutConsideringSections(i);

                    if (position == -1)
                        continue;
                    
                    // The holder is looked up by list position while the product uses the
                    // converted index, since the two differ by the section headers.
                    var view = _catalogoActivity._listagemCatalogo.FindViewHolderForAdapterPosition(i);
                    
                    // The last argument makes holders already showing the item layout return
                    // early, so only rows left as skeletons are filled.
                    AtualizarDadosNoViewHolder(view, position, true);
                }
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder view, int position)
        {
            // During a scroll with optimized loading, only the skeleton is drawn from the product
            // and the rest of the binding is skipped.
            if (_deveUtilizarCarregamentoOtimizadoDoCatalogo && !_rolagemEstaParada)
            {
                var itemViewHolder = (ItemDoCatalogoViewHolder)view;
                var produto = _produtos.ElementAt(position);

                itemViewHolder.ExibirLayoutDoSkeleton(produto);
                return;
            }

            AtualizarDadosNoViewHolder(view, position);
        }

        /// <summary>
        /// Fills a holder with the product at position, the index into _produtos. When called for
        /// skeletons only, a holder already showing the item layout is left untouched.
        /// </summary>
        private void AtualizarDadosNoViewHolder(RecyclerView.ViewHolder view, int position, bool atualizarSomenteViewHolderComSkeleton = false)
        {
            var itemViewHolder = (ItemDoCatalogoViewHolder)view;
            
            if (atualizarSomenteViewHolderComSkeleton && itemViewHolder.EstaExibindoLayoutDoItem)
            {
                return;
            }

            if (_estaExibindoListagem)
            {
                SetFadeAnimation(itemViewHolder);
            }

            // The item layout is shown before the data is set, so a holder that was a skeleton
            // becomes a full row on this call.
            itemViewHolder.ExibirLayoutDoItem();

            var produto = _produtos.ElementAt(position);

            // The controller supplies the order item behind this product, and its table price and
            // final price are used for profitability, the price text and the promotion.
            var itemCatalogo = _catalogoController.CriarOuObterItemCatalogo(produto);

            // Holds whether any quantity of this product is already in the order, not the quantity
            // itself; ConfigurarGrade uses it.
            var quantidadeProdutoJaAdicionado = _catalogoController.QuantidadeProdutoJaAdicionado(produto) > 0;
            
            var precoOriginal = itemCatalogo.ItemPedido.ProdutoPrecoTabela;
            var precoFinal = itemCatalogo.ItemPedido.PrecoFinal;

            int? configuracaoRentabilidadeId = _catalogoController.GetPedido().ConfiguracaoRentabilidadeID;

            // Price, stock and the main data change with the order, so they are refreshed on every
            // bind.
            DeterminarRentabilidadeDoItem(itemViewHolder.IconeRentabilidadeView, produto, configuracaoRentabilidadeId, precoFinal, precoOriginal);
            
            ConfigurarDadosPrincipaisDoProduto(itemViewHolder, produto, itemCatalogo.ItemPedido);
            ConfigurarEstoque(itemCatalogo, produto, itemViewHolder);
            
            // ConfigurarImagem records the product ID on the holder, so rebinding the same product
            // to the same holder skips image, unit, grade, restock, promotion and click tags; a
            // recycled holder showing another product goes through all of them.
            if (itemViewHolder.ProdutoId != produto.ID)
            {
                ConfigurarImagem(itemViewHolder, produto);
                ConfigurarUnidade(produto, itemViewHolder);
                ConfigurarGrade(produto, itemViewHolder, quantidadeProdutoJaAdicionado);
                ConfigurarReposicao(produto, itemViewHolder);
                ConfigurarPromocao(produto, itemViewHolder, precoOriginal, precoFinal);
                ArmazenarIdDoProdutoParaSerUtilizadoNosEventosDeClique(itemViewHolder, produto,
                    itemCatalogo.ItemPedido.ID, _estaExibindoListagem);
            }

            NotificarPresenterDeSugestoes(itemCatalogo, itemViewHolder);
        }

        private static void NotificarPresenterDeSugestoes(ItemCatalogo itemCatalogo,
            ItemDoCatalogoViewHolder viewHolder)
        {
            viewHolder.NotificarPresenterDeSugestoes(itemCatalogo);
        }

        /// <summary>
        /// Repoints the shared presenter at this row's icon and then runs the use case, so the
        /// result lands on that icon; reversing the two calls would update whichever icon was set
        /// last.
        /// </summary>
        private void DeterminarRentabilidadeDoItem(ImageView iconeRentabilidadeView, Produto produto,
            int? configuracaoRentabilidadeId, decimal precoFinal, decimal precoOriginal)
        {
            _visibilidadeRentabilidadePresenter.AtualizarIcone(iconeRentabilidadeView);

            // Only the price, minimum price and table price feed the rentabilidade here.
            var itemPedido = new ItemPedidoStruct(
                precoFinal: precoFinal,
                precoMinimo: produto.PrecoMinimo,
                produtoPrecoTabela: precoOriginal);

            _determinarRentabilidadeDoItemUsecase.Executar(itemPedido, configuracaoRentabilidadeId);
        }
        
        /// <summary>
        /// The views' Tags carry the product ID, or a TagProduto with order item ID and product for
        /// the add and remove buttons, for the click handlers to read back. The listing layout and
        /// the grid layout tag different view sets.
        /// </summary>
        private static void ArmazenarIdDoProdutoParaSerUtilizadoNosEventosDeClique(ItemDoCatalogoViewHolder viewHolder,
            IProduto produto, int itemId, bool deveExibirNovoCatalogo)
        {
            viewHolder.PainelImagem.Tag = produto.ID;
            viewHolder.PainelValor.Tag = produto.ID;
            
            if (deveExibirNovoCatalogo)
            {
                viewHolder.IvBotaoAdicionar.Tag = new TagProduto { ItemId = itemId, Produto = produto };
                viewHolder.IvBotaoRemover.Tag = new TagProduto { ItemId = itemId, Produto = produto };
                viewHolder.NovoLayoutPrincipal.Tag = produto.ID;
                viewHolder.NovoPainelGrades.Tag = produto.ID;
                return;
            }
            
            viewHolder.BotaoAdicionar.Tag = new TagProduto { ItemId = itemId, Produto = produto };
            viewHolder.BotaoRemover.Tag = new TagProduto { ItemId = itemId, Produto = produto };
            viewHolder.PainelNome.Tag = produto.ID;
            viewHolder.PainelGrades.Tag = produto.ID;
            viewHolder.PainelQuantidadeEstoque.Tag = produto.ID;
        }

        private void ConfigurarDadosPrincipaisDoProduto(ItemDoCatalogoViewHolder viewHolder, Produto produto,
            ItemPedido itemPedido)
        {
            viewHolder.NomeView.Text = produto.Nome;
            viewHolder.CodigoView.Text = produto.Codigo;

            // The shown quantity comes from the controller for this product and order item, not
            // straight from the item.
            var quantidade = _catalogoController.ObterQuantidade(produto, itemPedido);
            
            viewHolder.QuantidadeView.Text = CamposDoItemDoPedido.Quantidade.Apresentar(quantidade);
            viewHolder.PrecoView.Text = CamposDoItemDoPedido.PrecoLiquido
                .ApresentarComMoeda(itemPedido.PrecoFinal, produto.Moeda);

            AtualizarIndicadorDeProdutoJaAdicionado(viewHolder, produto);
        }

        /// <summary>
        /// When the order forbids duplicate items the indicator is always hidden and the layout
        /// gets its height for a product not yet added. Otherwise the text carries the quantity
        /// already in the order, and the indicator, plus the text in listing mode, show only when
        /// that quantity is above zero.
        /// </summary>
        private void AtualizarIndicadorDeProdutoJaAdicionado(ItemDoCatalogoViewHolder viewHolder, IProduto produto)
        {
            if (_catalogoController.NaoPermiteDuplicarItensNoPedido())
            {
                viewHolder.PainelJaAdicionado?.ExibirView(false);
                
                if (_estaExibindoListagem)
                    viewHolder.TextoJaAdicionadoComQuantidade?.ExibirView(false);

                AjustarAlturaDoLayout(viewHolder, false);
                return;
            }
            
            var quantidadeJaAdicionado = _catalogoController.QuantidadeProdutoJaAdicionado(produto);
            var itemJaAdicionado = quantidadeJaAdicionado > 0;

            // The text is set even for a zero quantity; visibility below decides whether it is
            // seen.
            viewHolder.TextoJaAdicionadoComQuantidade.Text = "Já adicionado (" + Formatacao.NumeroDecimalInteiro(quantidadeJaAdicionado, 2) + ")";

            viewHolder.PainelJaAdicionado?.ExibirView(itemJaAdicionado);
            
            if (_estaExibindoListagem)
                viewHolder.TextoJaAdicionadoComQuantidade?.ExibirView(itemJaAdicionado);

            AjustarAlturaDoLayout(viewHolder, itemJaAdicionado);
        }

        /// <summary>
        /// Only layouts that have a LayoutPrincipal get a height change; the holder computes the
        /// height from whether the item is already added.
        /// </summary>
        private void AjustarAlturaDoLayout(ItemDoCatalogoViewHolder viewHolder, bool itemJaAdicionado)
        {
            if (viewHolder.LayoutPrincipal != null)
            {
                viewHolder.LayoutPrincipal.LayoutParameters!.Height = viewHolder.ConverterPixelParaDp(itemJaAdicionado);
            }
        }

        private void ConfigurarUnidade(IProduto produto, ItemDoCatalogoViewHolder viewHolder)
        {
            viewHolder.UnidadeView.Text = produto.Unidade ?? "";
        }

        /// <summary>
        /// With stock control on, shows the available stock through the "disponivelemestoque"
        /// string resource and colors the row against the item's quantity; with it off, the stock
        /// view is removed from the layout (Gone).
        /// </summary>
        private void ConfigurarEstoque(ItemCatalogo itemCatalogo, Produto produto, ItemDoCatalogoViewHolder viewHolder)
        {
            if (_catalogoController.ControlarEstoque())
            {
                viewHolder.EstoqueView.Visibility = ViewStates.Visible;
            
                var estoque = _obterEstoqueDoProduto(produto);
            
                viewHolder.EstoqueView.Text = string.Format(_catalogoActivity.Resources.GetString(Resource.String.disponivelemestoque), Formatacao
                    .NumeroDecimalInteiro(estoque, 2));
                
                var produtoPossuiEstoqueDisponivel = _verificarSeProdutoPossuiEstoqueDisponivel(itemCatalogo.ItemPedido.Quantidade, estoque);

                AtualizarViewHolderConformeEstoqueDisponivel(viewHolder, produtoPossuiEstoqueDisponivel);
                return;
            }
            
            viewHolder.EstoqueView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Stores the product ID on the holder first, which both gates the later async image and
        /// marks the holder for the check in AtualizarDadosNoViewHolder.
        /// </summary>
        private void ConfigurarImagem(ItemDoCatalogoViewHolder viewHolder, Produto produto)
        {
            viewHolder.ProdutoId = produto.ID;      
             
            viewHolder.PainelImagem.Visibility = ViewStates.Visible;
            
            var resDrawableId = _estaExibindoListagem ? Resource.Drawable.produto_sem_foto : Resource.Drawable.produto_sem_imagem;
            
            // The placeholder is set right away so a recycled holder never keeps the previous
            // product's picture while the path is being looked up.
            viewHolder.ImagemView.SetImageResource(resDrawableId);
            viewHolder.ImagemView.SetScaleType(ImageView.ScaleType.Center);
            
            if (_catalogoController.CatalogoPossuiImagens())
            {
                // The image path is looked up off the UI thread; an exception is logged and
                // treated as no image.
                AppTask.Run(() =>
                {
                    try
                    {
                        return ObterCaminhoDaImagemDoProduto.ExecutarOtimizado(produto.ID);
                    }
                    catch (Exception ex)
                    {
                        DevLogGateway.LogarErro(ex);
                        return null;
                    }
                }).ContinueWith((task) =>
                {
                    // Nothing is loaded when there is no path or the activity is being destroyed
                    // or finishing.
                    if (task.Result == null || _catalogoActivity.EstaSendoDestruida || _catalogoActivity.IsFinishing)
                        return;

                    _catalogoActivity.RunOnUiThread(() =>
                    {
                        // The holder may have been rebound to another product while the lookup
                        // ran; checking the ID avoids drawing this image on the wrong row.
                        if (viewHolder.ProdutoId != produto.ID)
                            return;

                        ImagemService
                            .Make(_catalogoActivity)
                            .Carregar(task.Result)
                            .Em(viewHolder.ImagemView);
                    });
                });
            }
            else
            {
                // Without catalog images, the image panel is hidden in the Catalogo view type and
                // kept visible in the others.
                viewHolder.PainelImagem.Visibility =
                    _catalogoController.TipoVisualizacao == TipoVisualizacaoCatalogo.Catalogo
                        ? ViewStates.Gone
                        : ViewStates.Visible;
            }

            if (viewHolder.ContadorDeImagensDoProduto != null)
            {
                viewHolder.ContadorDeImagensDoProduto.Visibility = ViewStates.Gone;
            }    
        }

        /// <summary>
        /// Products with a grade hide the add and remove buttons. When the item is already added or
        /// has no grade, the quantity panel is shown; the last ExibirPainelGrades call sets the
        /// grade panel from produtoPossuiGrade alone.
        /// </summary>
        private void ConfigurarGrade(Produto produto, ItemDoCatalogoViewHolder viewHolder, bool itemJaAdicionado)
        {
            var produtoPossuiGrade = EhProdutoComGrade(produto);
            
            if (_estaExibindoListagem)
            {
                viewHolder.NovoPainelGrades.Text = produto.TextoBotaoGrade;
            }
            else
            {
                viewHolder.GradeView.Text = produto.TextoBotaoGrade;
            }
            
            viewHolder.BotaoRemover?.ExibirView(!produtoPossuiGrade);
            viewHolder.BotaoAdicionar?.ExibirView(!produtoPossuiGrade);

            if (itemJaAdicionado || !produtoPossuiGrade)
            {
                viewHolder.ExibirPainelGrades(false);
                viewHolder.PainelQuantidade?.ExibirView();
            }
            
            viewHolder.ExibirPainelGrades(produtoPossuiGrade);
        }

        private bool EhProdutoComGrade(Produto produto)
        {
            // The new grade counts only while the product has an active grade; grade V3 counts on
            // its own.
            return (produto.UsaGradeNova() && produto.PossuiGradeAtiva) || produto.UsaGradeV3();
        }

        /// <summary>
        /// The message is always set; in listing mode visibility goes through MudarVisibilidade,
        /// otherwise the view is made Visible or Gone.
        /// </summary>
        private void ConfigurarReposicao(Produto produto, ItemDoCatalogoViewHolder viewHolder)
        {
            var informacoesDeReposicao = _catalogoController.ObterInformacoesDeReposicao(produto);
            var exibir = informacoesDeReposicao.Exibir;

            viewHolder.InformacaoReposicao.Text = informacoesDeReposicao.Mensagem;
            
            if (_estaExibindoListagem)
            {
                viewHolder.InformacaoReposicao.MudarVisibilidade(exibir);
                return;
            }
            
            viewHolder.InformacaoReposicao.Visibility = exibir ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A positive promotion percentage shows the table price struck through, the percentage
        /// with a minus sign and the final price in red; zero or less hides the original price and
        /// percentage and uses the primary color.
        /// </summary>
        private void ConfigurarPromocao(Produto produto, ItemDoCatalogoViewHolder viewHolder, decimal precoOriginal, decimal precoFinal)
        {
            if (produto.PercentualDeDescontosDasPromocoes > 0)
            {
                viewHolder.PrecoOriginalView.Visibility = ViewStates.Visible;

                if (_estaExibindoListagem)
                {
                    viewHolder.PercentualPromocao.ExibirView();
                }
                else
                {
                    viewHolder.BannerDePromocao.Visibility = ViewStates.Visible;
                }
                
                viewHolder.PercentualPromocao.Text = "-" + CamposDoItemDoPedido.DescontoDePromocao
                    .ApresentarComSimbolo(produto.PercentualDeDescontosDasPromocoes);
                viewHolder.PrecoOriginalView.Text = CamposDoProduto.PrecoTabela
                    .ApresentarComMoeda(precoOriginal, produto.Moeda);
                viewHolder.PrecoOriginalView.PaintFlags |= PaintFlags.StrikeThruText;
                viewHolder.PrecoView.Text = CamposDoItemDoPedido.PrecoLiquido
                    .ApresentarComMoeda(precoFinal, produto.Moeda);
                viewHolder.PrecoView.SetTextColor(_catalogoActivity.ObterCor(Resource.Color.red));
            }
            else
            {
                if (_estaExibindoListagem)
                {
                    viewHolder.PercentualPromocao.ExibirView(false);
                }
                else
                {
                    // Invisible rather than Gone keeps the banner's space in the grid layout.
                    viewHolder.BannerDePromocao.Visibility = ViewStates.Invisible;
                }
                
                viewHolder.PrecoOriginalView.Visibility = ViewStates.Invisible;
                viewHolder.PrecoView.SetTextColor(_catalogoActivity.ObterCor(Resource.Color.colorPrimary));
            }
        }

        /// <summary>
        /// Builds a fade of the value panel from alpha 0 to 1 over 500 milliseconds with an
        /// accelerating curve and hands it to the holder's animation policies instead of starting
        /// it here.
        /// </summary>
        private void SetFadeAnimation(ItemDoCatalogoViewHolder holder)
        {
            var view = holder.PainelValor;
            var fadein = ObjectAnimator.OfFloat(view, "alpha", 0, 1);
            fadein.SetInterpolator(new AccelerateInterpolator());
            fadein.SetDuration(500);
            
            var animatorSet = new AnimatorSet();
            animatorSet.Play(fadein);
            animatorSet.AddListener(new AnimationBackgroundUtils(view));
            
            var controleDeAnimacao = new ControleDeAnimacoes(animatorSet);
            holder.AdicionarAnimacaoAhPoliticas(controleDeAnimacao);
        }

        /// <summary>
        /// Java.Lang.Object subclass so it can be stored in a View's Tag, pairing the order item ID
        /// with the product for the add and remove buttons.
        /// </summary>
        public class TagProduto : Java.Lang.Object
        {
            public int ItemId { get; set; }
            public IProduto Produto { get; set; }
        }
    }
}
