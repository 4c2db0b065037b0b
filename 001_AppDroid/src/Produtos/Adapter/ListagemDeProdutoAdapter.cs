/*
 * RecyclerView adapter that lists the products of one represented company. The constructor
 * resolves the session's collaborator and the first price table returned for the company. If the
 * collaborator is missing, it logs the problem and leaves the table null, and
 * AtualizarListagemDeProduto then shows a dialog that closes the activity instead of adding
 * products. Products arrive in batches through AtualizarListagemDeProduto, which caches each price
 * before NotifyDataSetChanged. Binding reads those prices, lazily caches stock totals and
 * variation counts per product ID, and loads the image asynchronously under a per-holder
 * cancellation token.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using App.Droid.Produtos.ViewHolders;
using App.Droid.Utils;
using Core.CasasDecimais;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Modelo.UseCases;
using Core.Produtos;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.TabelasDePreco;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Droid.Produtos.Adapter
{
    public class ListagemDeProdutoAdapter : RecyclerView.Adapter
    {
        private readonly AppCompatActivity _activity;
        private readonly List<Produto> _produtos;
        /// <summary>
        /// Product ID to table price, filled only in AtualizarListaDePrecoEImagem and read by
        /// ConfiguraPrecoProduto.
        /// </summary>
        private readonly Dictionary<int, decimal> _precos;
        /// <summary>
        /// Lazily filled stock cache keyed by product ID. ResetarListaProdutosPrecosEImagens does
        /// not clear it, so values survive a reload.
        /// </summary>
        private readonly Dictionary<int, decimal> _produtoEstoque;
        /// <summary>
        /// Lazily filled cache of grade V3 variation counts per product ID; it is also kept across
        /// reloads.
        /// </summary>
        private readonly Dictionary<int, int> _produtoGradeV3QuantidadeVariacoes;
        private readonly ITabelaPreco _tabelaPreco;
        private readonly Representada _representada;
        private readonly ObterEstoqueTotalDoProdutoUseCase _obterEstoqueTotalDoProdutoUseCase;
        private readonly IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway;

        public ListagemDeProdutoAdapter(AppCompatActivity activity, Representada representada)
        {
            _activity = activity;
            _produtos = new List<Produto>();
            _precos = new Dictionary<int, decimal>();
            _produtoEstoque = new Dictionary<int, decimal>();
            _produtoGradeV3QuantidadeVariacoes = new Dictionary<int, int>();
            _representada = representada;

            var colaborador= ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            if (colaborador is null) 
            {
                DevLogGateway.LogarErro(new Exception($"Colaborador nulo ao chamar construtor de ListagemDeProdutoAdapter; Colaborador: {Sessao.sessao.ColaboradorId}"));
                // Returning here leaves the price table, the stock use case and the grade gateway
                // null. The null check in AtualizarListagemDeProduto keeps any product from being
                // added, so binding never reaches them.
                return;
            }
            // Takes the first table the use case returns; an empty result throws on the index.
            _tabelaPreco = ListarTabelasDePrecoParaProdutosUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID, colaborador)
                .Executar(_representada.ID)[0];

            var produtoGateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _obterEstoqueTotalDoProdutoUseCase = ObterEstoqueTotalDoProdutoUseCaseFactory.Make(produtoGateway);
            _produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
        }

        /// <summary>
        /// Text fields are filled synchronously; only the image load is awaited, after the holder
        /// already shows the new product.
        /// </summary>
        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var produto = _produtos.ElementAt(position);
            var viewholder = (ListagemDeProdutoViewHolder)holder;

            // Cancels the previous bind's token, so that bind's pending image load stops at
            // ThrowIfCancellationRequested instead of writing into a holder that now shows another
            // product.
            viewholder.CancellationTokenSource.Cancel();
            viewholder.CancellationTokenSource = new CancellationTokenSource();

            PreencherProduto(viewholder, produto);
            viewholder.ItemView.Tag = produto.ID;
            // Removing before adding keeps exactly one click handler on a recycled view. The
            // product ID travels in Tag to AbrirDetalheProduto.
            viewholder.ItemView.Click -= AbrirDetalheProduto;
            viewholder.ItemView.Click += AbrirDetalheProduto;
            
            try
            {
                await ConfigurarImagemProduto(viewholder, produto, viewholder.CancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool ControlarEstoque()
        {
            return _representada.ControlarEstoque;
        }

        private void PreencherProduto(ListagemDeProdutoViewHolder viewholder, Produto produto)
        {
            viewholder.Nome.Text = produto.Nome;
            ConfiguraPrecoProduto(viewholder, produto);
            ConfiguraCodigoDoProduto(viewholder, produto);
            ConfiguraUnidade(viewholder, produto);
            ConfigurarEstoque(viewholder, produto);
            ConfigurarGradeV3(viewholder, produto);
        }
        
        private void ConfiguraPrecoProduto(ListagemDeProdutoViewHolder viewholder, Produto produto)
        {
            // A grade V3 product with specific prices has no single table price, so the field is
            // hidden. Otherwise the lookup needs a price cached by AtualizarListagemDeProduto, and
            // a missing ID throws KeyNotFoundException.
            if (produto.UsaGradeV3() && produto.PrecosEspecificos)
            {
                viewholder.Preco.Visibility = ViewStates.Gone;
            }
            else
            {
                viewholder.Preco.Text = CamposDoProduto.PrecoTabela.ApresentarComMoeda(_precos[produto.ID], produto.Moeda);
                viewholder.Preco.Visibility = ViewStates.Visible;
            }
        }
        
        private static void ConfiguraCodigoDoProduto(ListagemDeProdutoViewHolder viewholder, Produto produto)
        {
            if (!String.IsNullOrWhiteSpace(produto.Codigo))
            {
                viewholder.Codigo.Text = produto.Codigo;
                viewholder.Codigo.Visibility = ViewStates.Visible;
            }
            else
            {
                viewholder.Codigo.Visibility = ViewStates.Gone;
            }
        }
        
        private static void ConfiguraUnidade(ListagemDeProdutoViewHolder viewholder, Produto produto)
        {
            if (!String.IsNullOrWhiteSpace(produto.Unidade) && !produto.UsaGradeV3())
            {
                viewholder.Unidade.Text = produto.Unidade;
                viewholder.Unidade.Visibility = ViewStates.Visible;
            }
            else
            {
                viewholder.Unidade.Visibility = ViewStates.Gone;
            }
        }

        private void ConfigurarEstoque(ListagemDeProdutoViewHolder viewholder, Produto produto) 
        {
            if (ControlarEstoque())
            {
                // The stock total is computed once per product ID and reused on later binds.
                if(!_produtoEstoque.ContainsKey(produto.ID)) _produtoEstoque[produto.ID] = _obterEstoqueTotalDoProdutoUseCase.Executar(produto);
                var estoque = _produtoEstoque[produto.ID];
                viewholder.Estoque.Text = String.Format(_activity.Resources.GetString(Resource.String.txt_estoque_produto_grade), Formatacao.NumeroDecimalInteiro(estoque, 2));
                // Negative stock is drawn in red, zero or more in gray.
                viewholder.Estoque.SetTextColor(estoque >= 0? Color.ParseColor("#999999") : Color.Red);
                viewholder.Estoque.Visibility = ViewStates.Visible;
            }
            else
            {
                viewholder.Estoque.Visibility = ViewStates.Gone;
            }
        }

        private void ConfigurarGradeV3(ListagemDeProdutoViewHolder viewholder, Produto produto) 
        {
            // Hidden first so a recycled holder never keeps the previous product's label.
            viewholder.OpcoesGradeV3.Visibility = ViewStates.Gone;
            if (produto.UsaGradeV3())
            {
                if (!_produtoGradeV3QuantidadeVariacoes.ContainsKey(produto.ID))
                {
                    var produtoGradeSnapshot = _produtoGradeSnapshotGateway.ObterPorProdutoId(produto.ID);
                    // The variation count is the number of grade IDs in the snapshot; 4 IDs show
                    // "Em 4 opções".
                    var quantidadeVariacoes = produtoGradeSnapshot.ProdutoGradesIds.Count;
                    _produtoGradeV3QuantidadeVariacoes[produto.ID] = quantidadeVariacoes;
                }
                var quantidadeOpcoesDisponiveis = _produtoGradeV3QuantidadeVariacoes[produto.ID];
                viewholder.OpcoesGradeV3.Text = $"Em {quantidadeOpcoesDisponiveis} opções";
                viewholder.OpcoesGradeV3.Visibility = ViewStates.Visible;
            }
        }

        private async Task ConfigurarImagemProduto(ListagemDeProdutoViewHolder viewholder, Produto produto, CancellationToken cancellationToken)
        {
            // Clears the old click and shows a progress icon before awaiting, so a recycled row
            // neither shows nor opens the previous product's image.
            RemoverImagemProdutoClick(viewholder);

            viewholder.Imagem.SetImageResource(Resource.Drawable.ic_progress_activity_24px);
            viewholder.Imagem.SetScaleType(ImageView.ScaleType.Center);

            var path = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(produto.ID);
            // Checked right after the await: a rebind during the path lookup aborts here, and a
            // destroyed activity skips loading into its views.
            cancellationToken.ThrowIfCancellationRequested();

            if (_activity.Lifecycle.CurrentState == Lifecycle.State.Destroyed)
                return;

            viewholder.ConfigurarImageView(path != null);

            if (path != null)
            {
                ImagemService.Make(_activity)
                .Carregar(path)
                .Em(viewholder.Imagem);

                // The image click is attached only when an image path exists;
                // RemoverImagemProdutoClick detached it at the start.
                AdicionarImagemProdutoClick(viewholder, produto);
            }
        }

        private void AdicionarImagemProdutoClick(ListagemDeProdutoViewHolder viewholder, Produto produto)
        {
            viewholder.ImagemLayout.Tag = produto.ID;
            viewholder.ImagemLayout.Click += AbrirDetalheImagemProduto;
        }

        private void RemoverImagemProdutoClick(ListagemDeProdutoViewHolder viewholder)
        {
            viewholder.ImagemLayout.Click -= AbrirDetalheImagemProduto;
            viewholder.ImagemLayout.Tag = string.Empty;
            viewholder.ImagemLayout.Clickable = false;
        }

        private void AbrirDetalheProduto(object sender, EventArgs e)
        {
            // The Tag holds the product ID set during binding; the detail screen receives it as
            // the "ProdutoID" extra.
            var produtoID = (int)((View)sender).Tag;
            var intent = new Intent(_activity, typeof(DetalheProduto));
            intent.PutExtra("ProdutoID", produtoID);
            _activity.StartActivity(intent);
        }

        private void AbrirDetalheImagemProduto(object sender, EventArgs e)
        {
            var produtoID = (int)((View)sender).Tag;
            var intent = new Intent(_activity, typeof(DetalheImagens));
            intent.PutExtra("ProdutoID", produtoID);
            _activity.StartActivity(intent);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.cell_list_produtos_v1, parent, false);

            return new ListagemDeProdutoViewHolder(itemView);
        }

        public override int ItemCount => _produtos.Count;

        /// <summary>
        /// Clears only products and prices, not the stock or variation caches, and does not notify.
        /// The list redraws at the next AtualizarListagemDeProduto call.
        /// </summary>
        public void ResetarListaProdutosPrecosEImagens()
        {
            _produtos.Clear();
            _precos.Clear();
        }
        
        public void AtualizarListagemDeProduto(List<Produto> maisProdutos)
        {
            // A null table means the constructor returned early.
            if (_tabelaPreco == null)
            {
                var dialog = new CustomDialog(
                    _activity,
                    TipoDialog.Ok,
                    "Falha ao carregar os produtos",
                    "Não foi possível carregar os produtos. Favor tente novamente.");
                dialog.BotaoClicado += AoResponderDialog;
                dialog.Show();
                return;
            }
            _produtos.AddRange(maisProdutos);

            // Prices are cached before notifying, so every bind finds its product's price.
            AtualizarListaDePrecoEImagem(maisProdutos);
            NotifyDataSetChanged();
        }

        private void AoResponderDialog(TipoBotao botao)
        {
            // Any button closes the activity, since the list cannot be shown without a price
            // table.
            _activity?.Finish();
        }

        private void AtualizarListaDePrecoEImagem(List<Produto> maisProdutos)
        {
            foreach (var produto in maisProdutos)
            {
                // A product ID seen again overwrites its price; the product itself is appended
                // again to the list.
                _precos[produto.ID] = _tabelaPreco.BuscarPrecoProduto(produto);
            }
        }
    }
}
