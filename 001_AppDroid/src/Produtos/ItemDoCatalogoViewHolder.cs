/*
 * Binds one product cell of the catalog RecyclerView in one of two layouts, listing or grid,
 * chosen by the EstaExibindoListagem flag passed to the constructor. That flag decides which views
 * are looked up and which ones later methods touch. Touch and click handlers read the product from
 * the sender view's Tag. They then either change the quantity in QuantidadeView and report it to
 * the CatalogoProdutos activity, or ask the activity to open item editing or the image carousel.
 * The holder also listens to the controller's SugestoesZeradas event, forwards its own product's
 * items to the suggestions icon policy, and swaps between a skeleton placeholder and the real
 * layout.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Politicas.Sugestoes;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using AndroidX.RecyclerView.Widget;
using Core.CasasDecimais;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Produtos;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Infraestrutura.Database;
using AndroidX.ConstraintLayout.Widget;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using View = Android.Views.View;

namespace App.Droid.Produtos
{
    internal class ItemDoCatalogoViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Fixed at construction and read by every mode-dependent method, so only the views looked
        /// up for the active mode are non-null and the others stay null.
        /// </summary>
        public readonly bool EstaExibindoListagem;
        public readonly LinearLayout LayoutPrincipal;
        public readonly ConstraintLayout NovoLayoutPrincipal;
        public readonly View PainelImagem;
        public readonly View PainelNome;

        public readonly TextView NomeView;
        public readonly TextView CodigoView;

        public readonly ImageView ImagemView;
        public readonly ImageView IconeRentabilidadeView;
        public readonly LinearLayout BannerDePromocao;

        public readonly TextView PrecoView;
        public readonly TextView PrecoOriginalView;

        public readonly TextView AvisoEstoqueView;
        public readonly TextView EstoqueView;

        public readonly RelativeLayout PainelJaAdicionado;
        public readonly TextView TextoJaAdicionadoComQuantidade;

        public readonly TextView UnidadeView;
        public readonly TextView QuantidadeView;

        public readonly RelativeLayout PainelGrades;
        public readonly TextView NovoPainelGrades;

        public readonly View PainelQuantidade;

        public readonly ImageView IvBotaoAdicionar;
        public readonly ImageView IvBotaoRemover;

        public readonly RelativeLayout BotaoAdicionar;
        public readonly RelativeLayout BotaoRemover;
        
        public readonly TextView GradeView;

        public readonly View PainelValor;
        public readonly View PainelQuantidadeEstoque;

        public readonly TextView InformacaoReposicao;
        public readonly TextView PercentualPromocao;
        
        public readonly TextView ContadorDeImagensDoProduto;

        private readonly LinearLayout _layoutDoItem;
        private readonly ConstraintLayout _layoutDoSkeleton;

        /// <summary>
        /// Id of the product currently bound to this holder, assigned from outside;
        /// NaoEhItemCatalogoDaView compares incoming suggestion events against it.
        /// </summary>
        public int ProdutoId;

        private readonly CatalogoProdutos _catalogoActivity;
        private readonly CatalogoProdutosController _catalogoController;
        private readonly CatalogoProdutosAdapter _adapter;
        private readonly bool _temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada;
        private readonly ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase;
        private PoliticaSugestoesIconeCatalogo PoliticaSugestoesIcone { get; }

        /// <summary>
        /// Replaced on each blocked add by ExibirMensagemDeBloqueioDePrecoZerado, so the token of
        /// the latest attempt decides whether the message flag is re-armed.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Starts true so the first blocked add shows the zero-price message; it is cleared once
        /// the message shows and set back only after an uncancelled 100 ms delay.
        /// </summary>
        private bool _deveExibirMensagemDeBloqueioPorPrecoZerado = true;

        public ItemDoCatalogoViewHolder(View view, CatalogoProdutos catalogoActivity, CatalogoProdutosController catalogoController, CatalogoProdutosAdapter adapter, bool estaExibindoListagem, bool temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada, ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase) : base(view)
        {
            _catalogoActivity = catalogoActivity;
            _catalogoController = catalogoController;
            // Subscribed before any view lookup, so the holder receives SugestoesZeradas from
            // construction on; CatalogoControllerOnSugestoesZeradas filters events by ProdutoId.
            AssinarEventosDoCatalogoProdutosController();
            _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase =
                validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase;
            _temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada = temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada;
            _adapter = adapter;
            EstaExibindoListagem = estaExibindoListagem;
            // Listing mode finds ConstraintLayout and ImageView variants of the root, grade name
            // and add/remove buttons, while grid mode finds LinearLayout and RelativeLayout
            // variants under the same resource ids, plus grid-only panels.
            if (estaExibindoListagem)
            {
                NovoLayoutPrincipal = view.FindViewById<ConstraintLayout>(Resource.Id.layoutPrincipal)!;
                NovoPainelGrades = view.FindViewById<TextView>(Resource.Id.gradeNome)!;
                IvBotaoAdicionar = view.FindViewById<ImageView>(Resource.Id.ivBotaoAdicionar)!;
                IvBotaoRemover = view.FindViewById<ImageView>(Resource.Id.ivBotaoRemover)!;
            }
            else
            {
                LayoutPrincipal = view.FindViewById<LinearLayout>(Resource.Id.layoutPrincipal)!;
                GradeView = view.FindViewById<TextView>(Resource.Id.gradeCor)!;
                PainelGrades = view.FindViewById<RelativeLayout>(Resource.Id.gradeNome)!;
                BotaoAdicionar = view.FindViewById<RelativeLayout>(Resource.Id.ivBotaoAdicionar)!;
                BotaoRemover = view.FindViewById<RelativeLayout>(Resource.Id.ivBotaoRemover)!;
                PainelJaAdicionado = view.FindViewById<RelativeLayout>(Resource.Id.painelJaAdicionado)!;
                PainelQuantidade = view.FindViewById<View>(Resource.Id.painelQuantidade)!;
                ContadorDeImagensDoProduto = view.FindViewById<TextView>(Resource.Id.contadorDeImagensDoProduto)!;
                PainelQuantidadeEstoque = view.FindViewById<View>(Resource.Id.painelQuantidadeEstoque)!;
                _layoutDoItem = view.FindViewById<LinearLayout>(Resource.Id.layoutDoItem)!;
            }
        
            InformacaoReposicao = view.FindViewById<TextView>(Resource.Id.txtEstoque)!;
            PainelImagem = view.FindViewById<View>(Resource.Id.painelImagem)!;
            PainelNome = view.FindViewById<View>(Resource.Id.painelProduto)!;
            NomeView = view.FindViewById<TextView>(Resource.Id.nome)!;
            CodigoView = view.FindViewById<TextView>(Resource.Id.codigo)!;
            view.FindViewById<ImageButton>(Resource.Id.botaoFavorito);
            ImagemView = view.FindViewById<ImageView>(Resource.Id.imagem)!;
            IconeRentabilidadeView = view.FindViewById<ImageView>(Resource.Id.iconeRentabilidade)!;
            BannerDePromocao = view.FindViewById<LinearLayout>(Resource.Id.banner_promocao)!;
            PrecoView = view.FindViewById<TextView>(Resource.Id.preco)!;
            PrecoOriginalView = view.FindViewById<TextView>(Resource.Id.precoOriginal)!;
            AvisoEstoqueView = view.FindViewById<TextView>(Resource.Id.avisoEstoque)!;
            EstoqueView = view.FindViewById<TextView>(Resource.Id.avisoEstoque)!;
            TextoJaAdicionadoComQuantidade = view.FindViewById<TextView>(Resource.Id.txtQtdeJAAdicionado)!;
            UnidadeView = view.FindViewById<TextView>(Resource.Id.unidade)!;
            QuantidadeView = view.FindViewById<TextView>(Resource.Id.quantidade)!;
            PercentualPromocao = view.FindViewById<TextView>(Resource.Id.percentualPromocao)!;
            PainelValor = view.FindViewById<View>(Resource.Id.painelValor)!;
            // Looked up without the null-forgiving operator, but the skeleton methods use it
            // unconditionally, so both inflated layouts must contain layoutDoSkeleton.
            _layoutDoSkeleton = view.FindViewById<ConstraintLayout>(Resource.Id.layoutDoSkeleton);
            if (estaExibindoListagem)
            {
                NovoLayoutPrincipal.Click += AbrirEdicaoDoItemPedido;
                NovoPainelGrades.Click += GradeClicada;
                // Tap and hold both route through AdicionarClicado or RemoverClicado, with 300 ms
                // passed as the initial hold interval and 100 ms as the repeat interval, so a held
                // button can step the quantity repeatedly.
                IvBotaoAdicionar?.SetOnTouchListener(new OnTouchHeldDownListener(initialInterval: TimeSpan.FromMilliseconds(300), throttleInterval: TimeSpan.FromMilliseconds(100), onHeld: AdicionarClicado, onRelease: AdicionarClicado));
                IvBotaoRemover?.SetOnTouchListener(new OnTouchHeldDownListener(initialInterval: TimeSpan.FromMilliseconds(300), throttleInterval: TimeSpan.FromMilliseconds(100), onHeld: RemoverClicado, onRelease: RemoverClicado));
            }
            else
            {
                // In grid mode the name panel and the stock panel both open item editing; their
                // Tag must hold the product id as a boxed int, because AbrirEdicaoDoItemPedido
                // casts it that way.
                PainelNome.Click += AbrirEdicaoDoItemPedido;
                PainelQuantidadeEstoque.Click += AbrirEdicaoDoItemPedido;
                PainelGrades.Click += GradeClicada;
                BotaoAdicionar?.SetOnTouchListener(new OnTouchHeldDownListener(initialInterval: TimeSpan.FromMilliseconds(300), throttleInterval: TimeSpan.FromMilliseconds(100), onHeld: AdicionarClicado, onRelease: AdicionarClicado));
                BotaoRemover?.SetOnTouchListener(new OnTouchHeldDownListener(initialInterval: TimeSpan.FromMilliseconds(300), throttleInterval: TimeSpan.FromMilliseconds(100), onHeld: RemoverClicado, onRelease: RemoverClicado));    
            }

            // The policy receives the activity's on-demand flag, which
            // NotificarPresenterDeSugestoes also reads to choose how it notifies the policy.
            PoliticaSugestoesIcone = PoliticaSugestoesIconeCatalogo.MakeFromCatalogoViewHolder(catalogoActivity, view, _catalogoActivity._deveCarregarSugestoesDeDescontosSobDemanda, estaExibindoListagem);
            // Tapping the value panel opens editing only when the policy reports no suggestions; a
            // null policy makes the expression false, so the tap does nothing.
            PainelValor.Click += (sender, args) =>
            {
                if (PoliticaSugestoesIcone?.NaoPossuiSugestoes ?? false) AbrirEdicaoDoItemPedido(sender, args);
            };
         
            // Image taps depend on the controller's visualization type rather than on
            // EstaExibindoListagem: Listagem opens the image carousel, and any other type opens
            // item editing.
            if (catalogoController.TipoVisualizacao == TipoVisualizacaoCatalogo.Listagem)
            {
                PainelImagem.Click += AbrirCarrosselDeImagens;
            }
            else
            {
                PainelImagem.Click += AbrirEdicaoDoItemPedido;
            }

            // In Catalogo mode the image panel height comes from the
            // altura_layout_catalogo_principal dimension, converted by
            // UtilsAndroid.ConverterPixelParaDp.
            if (catalogoController.TipoVisualizacao == TipoVisualizacaoCatalogo.Catalogo)
            {
                PainelImagem.LayoutParameters!.Height = UtilsAndroid.ConverterPixelParaDp(catalogoActivity, Resource.Dimension.altura_layout_catalogo_principal);
            }
        }

        public void AdicionarAnimacaoAhPoliticas(ControleDeAnimacoes controleDeAnimacoes)
        {
            if(PoliticaSugestoesIcone != null) PoliticaSugestoesIcone.Listener = controleDeAnimacoes;
        }
        
        public void ExibirPainelGrades(bool visibilidade)
        {
            if (EstaExibindoListagem)
            {
                NovoPainelGrades.ExibirView(visibilidade);
                return;
            }
            
            PainelGrades.ExibirView(visibilidade);
        }

        /// <summary>
        /// Reverses ExibirLayoutDoSkeleton: it hides the skeleton and shows the main layout,
        /// through the ExibirView extension in listing mode and by setting Gone and Visible
        /// directly in grid mode.
        /// </summary>
        public void ExibirLayoutDoItem()
        {
            if (EstaExibindoListagem)
            {
                _layoutDoSkeleton.ExibirView(false);
                NovoLayoutPrincipal.ExibirView(true);
                return;
            }
            _layoutDoSkeleton.Visibility = ViewStates.Gone;
            _layoutDoItem.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Fills the skeleton with the product's name, code and image, then hides the real layout
        /// and shows the skeleton; each field is set only when the skeleton holds a view of the
        /// expected type under that id.
        /// </summary>
        public void ExibirLayoutDoSkeleton(Produto produto)
        {
            if (_layoutDoSkeleton.FindViewById<View>(Resource.Id.txtNome) is TextView txtNomeSkeleton)
            {
                txtNomeSkeleton.Text = produto.Nome;
            }

            if (_layoutDoSkeleton.FindViewById<View>(Resource.Id.txtCodigo) is TextView txtCodigoSkeleton)
            {
                txtCodigoSkeleton.Text = produto.Codigo;
            }

            if (_layoutDoSkeleton.FindViewById<View>(Resource.Id.imgProduto) is ImageView imgProduto)
            {
                var imagem = _catalogoController.BuscarImagemProduto(produto);
                // The file name is the image Id followed by its extension, so Id 42 with ".jpg"
                // gives "42.jpg" inside MobileBD.DefaultPathImagensSistema; without an image
                // nothing is loaded and the ImageView keeps what it showed before.
                var caminhoImagem = imagem == null ? null : Path.Combine(MobileBD.DefaultPathImagensSistema, $"{imagem.Id}{imagem.ExtensaoImagem}");
                if (caminhoImagem != null) { ImagemService.Make(_catalogoActivity).Carregar(caminhoImagem).Em(imgProduto); }
            }

            if (EstaExibindoListagem)
            {
                NovoLayoutPrincipal.ExibirView(false);
                _layoutDoSkeleton.ExibirView(true);
            }
            else
            {
                _layoutDoItem.Visibility = ViewStates.Gone;
                _layoutDoSkeleton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Checks the main layout of the active mode, which is the one ExibirLayoutDoItem and
        /// ExibirLayoutDoSkeleton toggle.
        /// </summary>
        public bool EstaExibindoLayoutDoItem => EstaExibindoListagem ? NovoLayoutPrincipal.Visibility == ViewStates.Visible : _layoutDoItem.Visibility == ViewStates.Visible;

        /// <summary>
        /// The sender's Tag must be a CatalogoProdutosAdapter.TagProduto. The current quantity is
        /// parsed from QuantidadeView: empty text is read as 0, and text that decimal.TryParse
        /// rejects ends the handler with no change.
        /// </summary>
        private void AdicionarClicado(object? sender, EventArgs a)
        {
            var tag = (CatalogoProdutosAdapter.TagProduto)(sender as View)?.Tag!;
            var quantidadeAtual = QuantidadeView.Text;

            if (!decimal.TryParse(string.IsNullOrEmpty(quantidadeAtual) ? "0" : quantidadeAtual, out decimal quantidade)) return;

            // The zero-price check runs before the increment, so a blocked product keeps its shown
            // quantity and the activity hears of no change.
            if (DeveBloquearAdicionarQuantidade(tag.Produto as Produto))
            {
                TaskExceptions.TentarExecutar(ExibirMensagemDeBloqueioDePrecoZerado());
                return;
            }
            
            // A null Multiplo is passed as 0 through GetValueOrDefault; the new quantity is
            // written to QuantidadeView before the activity is told, so the next repeated call
            // parses the updated value.
            var novaQuantidade = IncrementarQuantidadeDoProduto.Executar(quantidade, tag.Produto!.Multiplo.GetValueOrDefault());
            QuantidadeView.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
            _catalogoActivity.AlterouQuantidade(tag.ItemId, tag.Produto, novaQuantidade);
        }

        /// <summary>
        /// Blocks only when the zero-price blocking setting is on and the controller's catalog item
        /// for this product has a table price of exactly zero.
        /// </summary>
        private bool DeveBloquearAdicionarQuantidade(Produto produto)
        {
            if (!_temConfiguracaoDeBloqueioQuandoTabelaDePrecoZerada) return false;
            var itemDoCatalogo = _catalogoController.CriarOuObterItemCatalogo(produto);
            return itemDoCatalogo.ItemPedido.ProdutoPrecoTabela == decimal.Zero;
        }

        /// <summary>
        /// Shows the message at most once per burst of attempts: the flag is cleared when the
        /// message shows, so calls arriving during the 100 ms delay skip it, and it is re-armed
        /// only if that delay ends with this call's token not cancelled.
        /// </summary>
        private async Task ExibirMensagemDeBloqueioDePrecoZerado()
        {
            _cancellationTokenSource = CancellationTokenSourceRenovar.Renovar(_cancellationTokenSource);
            var token = _cancellationTokenSource.Token;
            if (_deveExibirMensagemDeBloqueioPorPrecoZerado)
            {
                _validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase.ExibirMensagemDeBloqueio();
                _deveExibirMensagemDeBloqueioPorPrecoZerado = false;    
            }
           try
           {
               await Task.Delay(100, token);
           }
           catch (TaskCanceledException){ }
           // A cancelled delay is swallowed above, and this check then leaves the flag cleared.
           if (!token.IsCancellationRequested )
           {
               _deveExibirMensagemDeBloqueioPorPrecoZerado = true;
           }
        }

        /// <summary>
        /// Works like AdicionarClicado but without the zero-price check, so a quantity can still be
        /// reduced when adding is blocked; parsing, Multiplo defaulting and the write-back order
        /// are the same.
        /// </summary>
        private void RemoverClicado(object? sender, EventArgs a)
        {
            var tag = (CatalogoProdutosAdapter.TagProduto)(sender as View)?.Tag!;
            var quantidadeAtual = QuantidadeView.Text;

            if (!decimal.TryParse(string.IsNullOrEmpty(quantidadeAtual) ? "0" : quantidadeAtual, out decimal quantidade)) return;
            
            var novaQuantidade = DecrementarQuantidadeDoProduto.Executar(quantidade, tag.Produto!.Multiplo.GetValueOrDefault());
            QuantidadeView.Text = CamposDoItemDoPedido.Quantidade.Apresentar(novaQuantidade);
            _catalogoActivity.AlterouQuantidade(tag.ItemId, tag.Produto, novaQuantidade);
        }

        private void GradeClicada(object? sender, EventArgs e) => AbrirEdicaoDoItemPedido(sender, e, true);
        
        private void AbrirEdicaoDoItemPedido(object? sender, EventArgs e) => AbrirEdicaoDoItemPedido(sender, e, false);

        /// <summary>
        /// The sender's Tag is cast to int and looked up as a product id; if BuscarProduto returns
        /// null, nothing opens.
        /// </summary>
        private void AbrirEdicaoDoItemPedido(object? sender, EventArgs e, bool mostrarGrades)
        {
            var view = sender as View;
            var produto = _catalogoController.BuscarProduto((int)view!.Tag!);
            if (produto != null) _catalogoActivity.AbrirEdicaoDoItemPedido(produto, mostrarGrades);
        }

        /// <summary>
        /// Opens the carousel only when the product exists and the controller finds an image for
        /// it, so a tap on a product without an image is ignored.
        /// </summary>
        private void AbrirCarrosselDeImagens(object? sender, EventArgs e)
        {
            var view = sender as View;
            var produto = _catalogoController.BuscarProduto((int)view!.Tag!);
            if (produto is null) return;
            
            var produtoImagem = _catalogoController.BuscarImagemProduto(produto);
            if (produtoImagem == null) return;

            _catalogoActivity.AbrirCarrosselDeImagens(produto);
        }

        /// <summary>
        /// Removing the handler before adding it keeps this instance from being subscribed twice if
        /// the method runs again.
        /// </summary>
        private void AssinarEventosDoCatalogoProdutosController()
        {
            DessassinarEventosDoCatalogoProdutosController();
            _catalogoController.SugestoesZeradas += CatalogoControllerOnSugestoesZeradas;
        }

        private void DessassinarEventosDoCatalogoProdutosController()
        {
            _catalogoController.SugestoesZeradas -= CatalogoControllerOnSugestoesZeradas;
        }

        /// <summary>
        /// Every holder subscribes to the same controller event, so each one drops items that
        /// belong to other products.
        /// </summary>
        private void CatalogoControllerOnSugestoesZeradas(object? sender, SugestoesZeradasEventArgs e)
        {
            var itemCatalogo = e.ItemCatalogo;
            if(NaoEhItemCatalogoDaView(itemCatalogo)) return;
            
            NotificarPresenterDeSugestoes(itemCatalogo);
        }

        /// <summary>
        /// With on-demand loading, the PossuiSugestoes flag decides and the policy gets only the
        /// product id; otherwise a non-empty Sugestoes list decides and is passed along.
        /// PoliticaSugestoesIcone must be non-null here. The quantity button is disabled when
        /// VersaoGrade differs from its default value.
        /// </summary>
        public void NotificarPresenterDeSugestoes(ItemCatalogo itemCatalogo)
        {
            if (_catalogoActivity._deveCarregarSugestoesDeDescontosSobDemanda
                ? itemCatalogo.PossuiSugestoes
                : itemCatalogo.Sugestoes.Any())
            {
                if (_catalogoActivity._deveCarregarSugestoesDeDescontosSobDemanda) 
                    PoliticaSugestoesIcone!.NotificarItemSugerivel(itemCatalogo.Produto!.ID);
                else
                    PoliticaSugestoesIcone!.NotificarItemSugerivel(itemCatalogo.Produto!.ID, itemCatalogo.Sugestoes);
            }
            else
            {
                PoliticaSugestoesIcone!.NotificarItemNaoSugerivel(itemCatalogo.Produto!.ID);
            }
            PoliticaSugestoesIcone.DesativarBotaoQuantidadeSugerivel = itemCatalogo.Produto!.VersaoGrade != default;

        }

        /// <summary>
        /// A null item or product yields a null id, which never equals ProdutoId, so such events
        /// are treated as belonging to another view.
        /// </summary>
        private bool NaoEhItemCatalogoDaView(ItemCatalogo itemCatalogo) =>
            ProdutoId != itemCatalogo?.Produto?.ID;
        
        /// <summary>
        /// Picks the already-added or the regular rentability icon dimension and converts it using
        /// the application context.
        /// </summary>
        public int ConverterPixelParaDp(bool jaAdicionado)
        {
            var idDimensao = jaAdicionado ? Resource.Dimension.tamanho_icone_rentabilidade_ja_adicionado : Resource.Dimension.tamanho_icone_rentabilidade;
            return UtilsAndroid.ConverterPixelParaDp(_catalogoActivity.ApplicationContext, idDimensao);
        }
    }
}
