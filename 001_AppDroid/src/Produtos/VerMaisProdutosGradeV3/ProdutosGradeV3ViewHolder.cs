/*
 * ViewHolder for one grade V3 variation row, with an expandable panel showing stock and a price
 * for each table. Expansion state lives in a dictionary keyed by product ID that the caller shares
 * across holders, so it survives recycling. Each AtualizarDados increments _versaoDoBind. The
 * async steps capture that number and stop when a newer bind has started, so a previous product's
 * results never land in a recycled row. CarregarInformacoes rebuilds the panel contents, computing
 * prices inside AppTask.Run.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Produtos;
using App.Droid.Utils;
using Core.CasasDecimais;
using Core.Colaboradores;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Modelo.UseCases;
using Core.Produtos;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.TabelasDePreco;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Droid.Produtos.VerMaisProdutosGradeV3
{
    public class ProdutosGradeV3ViewHolder : RecyclerView.ViewHolder
    {
        private readonly bool _controlaEstoque;
        private readonly List<ITabelaPreco> _tabelaPrecos;
        private readonly View _itemView;
        private readonly TextView _txvNome;
        private readonly TextView _txvCodigo;
        private readonly ImageView _imgProduto;
        /// <summary>
        /// The current click delegate is kept so the next bind can unsubscribe exactly it from both
        /// views.
        /// </summary>
        EventHandler _itemViewOnClick;
        private readonly LinearLayout _painelGradeV3Detalhes;
        private readonly ImageButton _btnExpandir;
        private readonly View _pgbGradeV3;
        /// <summary>
        /// Bind counter compared after each await to detect that the row was rebound meanwhile.
        /// </summary>
        private int _versaoDoBind;

        public ProdutosGradeV3ViewHolder(View itemView, bool controlaEstoque, List<ITabelaPreco> tabelaPrecos) : base(itemView)
        {
            _itemView = itemView;
            _controlaEstoque = controlaEstoque;
            _tabelaPrecos = tabelaPrecos;
            _txvNome = itemView.FindViewById<TextView>(Resource.Id.txvNome);
            _txvCodigo = itemView.FindViewById<TextView>(Resource.Id.txvCodigo);
            _imgProduto = itemView.FindViewById<ImageView>(Resource.Id.imvProduto);
            _btnExpandir = itemView.FindViewById<ImageButton>(Resource.Id.btnExpandir);
            _painelGradeV3Detalhes = itemView.FindViewById<LinearLayout>(Resource.Id.painelGradeV3Detalhes);
            _pgbGradeV3 = itemView.FindViewById<View>(Resource.Id.pgbGradeV3);
        }

        public async Task AtualizarDados(IProduto produto, Dictionary<int, bool> detalhesVisiveis)
        {
            // Incremented before any await, so this bind owns the number and every older pending
            // step sees a mismatch.
            int versao = ++_versaoDoBind;
            _txvNome.Text = produto.NomeGrade;
            _txvCodigo.Text = produto.Codigo;

            // Resets the arrow; CarregarInformacoes turns it to 180 when details load.
            _btnExpandir.Rotation = 0;

            string path = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(produto.ID);
            if (versao != _versaoDoBind)
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(path))
            {
                ImagemService.Make(_itemView.Context)
                .Carregar(path)
                .Em(_imgProduto);
            }
            else
            {
                // Without an image path, the app icon is shown instead.
                _imgProduto.SetImageResource(Resource.Mipmap.ic_splash_t);
            }

            await ConfigurarVisibilidadeInicialDosDetalhes(produto, detalhesVisiveis);
            if (versao != _versaoDoBind)
            {
                return;
            }
            ConfigurarEventosDeExpandir(produto, detalhesVisiveis);
        }

        private void ConfigurarEventosDeExpandir(IProduto produto, Dictionary<int, bool> detalhesVisiveis)
        {
            // Both the row and the button share one delegate, so both must drop the previous one
            // before the new product's delegate is added.
            _itemView.Click -= _itemViewOnClick;
            _btnExpandir.Click -= _itemViewOnClick;

            // The lambda captures this bind's product and dictionary, so a click always toggles
            // the product currently shown.
            _itemViewOnClick = async (a, b) => await ExibirDetalhesProdutoVariacao(produto, detalhesVisiveis);

            _itemView.Click += _itemViewOnClick;
            _btnExpandir.Click += _itemViewOnClick;
        }

        private async Task ConfigurarVisibilidadeInicialDosDetalhes(IProduto produto, Dictionary<int, bool> detalhesVisiveis)
        {
            // An unseen product is recorded as collapsed, and painelVisivel keeps its default of
            // false.
            if (!detalhesVisiveis.TryGetValue(produto.ID, out bool painelVisivel))
            {
                detalhesVisiveis.Add(produto.ID, false);
            }
            _painelGradeV3Detalhes.Visibility = painelVisivel ? ViewStates.Visible : ViewStates.Gone;

            if (painelVisivel)
            {
                await CarregarInformacoes(produto);
            }
        }

        private async Task ExibirDetalhesProdutoVariacao(IProduto produtoVariacao, Dictionary<int, bool> detalhesVisiveis)
        {
            // The toggle follows the panel's current visibility. The dictionary is marked true
            // only after the load finishes.
            if (_painelGradeV3Detalhes.Visibility == ViewStates.Gone)
            {
                _painelGradeV3Detalhes.Visibility = ViewStates.Visible;
                await CarregarInformacoes(produtoVariacao);
                detalhesVisiveis[produtoVariacao.ID] = true;
            }
            else
            {
                _btnExpandir.Rotation = 0;
                _painelGradeV3Detalhes.Visibility = ViewStates.Gone;
                detalhesVisiveis[produtoVariacao.ID] = false;
            }
        }

        private async Task CarregarInformacoes(IProduto produto)
        {
            // Reads without incrementing, so only a genuine rebind, not this load itself, cancels
            // showing the panel.
            int versao = _versaoDoBind;
            _pgbGradeV3.Visibility = ViewStates.Visible;

            _btnExpandir.Rotation = 180;

            _painelGradeV3Detalhes.RemoveAllViews();
            // The panel stays hidden while it is rebuilt, with the progress indicator shown
            // instead.
            _painelGradeV3Detalhes.Visibility = ViewStates.Gone;

            if (_controlaEstoque)
            {
                AtualizaQuantidadeDoProduto(produto);
            }

            if (DeveAdicionarSeparador(produto))
            {
                // A blank row separates stock from prices only when both appear. With stock
                // control on and specific prices on, the panel shows Estoque, then a blank row,
                // then one row per table.
                AdicionarItemDetalheVariacao(string.Empty, string.Empty);
            }

            if (produto.PrecosEspecificos)
            {
                await AdicionarTabelasDePreco(produto);
            }

            _pgbGradeV3.Visibility = ViewStates.Gone;

            // A rebind during the load owns the panel now.
            if (versao != _versaoDoBind)
            {
                return;
            }
            _painelGradeV3Detalhes.Visibility = ViewStates.Visible;
        }

        private bool DeveAdicionarSeparador(IProduto produto)
        {
            return _controlaEstoque && produto.PrecosEspecificos;
        }

        private void AdicionarItemDetalheVariacao(string itemDescricao, string itemValor)
        {
            var containerLayout = LayoutInflater.From(_itemView.Context)
                .Inflate(Resource.Layout.cell_detalhes_produto_grade_v3, _painelGradeV3Detalhes, false);

            var txvDetalheDetalhe = containerLayout.FindViewById<TextView>(Resource.Id.txvDetalheDetalhe);
            txvDetalheDetalhe.Text = itemDescricao;

            var txvDetalheValor = containerLayout.FindViewById<TextView>(Resource.Id.txvDetalheValor);
            txvDetalheValor.Text = itemValor;

            // A row with both texts empty hides them and serves only as a spacer.
            if (string.IsNullOrWhiteSpace(itemDescricao) && string.IsNullOrWhiteSpace(itemValor))
            {
                txvDetalheDetalhe.Visibility = ViewStates.Gone;
                txvDetalheValor.Visibility = ViewStates.Gone;
            }

            _painelGradeV3Detalhes.AddView(containerLayout);
        }

        private async Task AdicionarTabelasDePreco(IProduto produto)
        {
            int versao = _versaoDoBind;
            var tabelaPrecoCalculadas = await ObterTabelasDePrecoCalculadas(produto);
            if (versao != _versaoDoBind)
            {
                return;
            }

            foreach (var tabelaDePreco in _tabelaPrecos)
            {
                // ObterTabelasDePrecoCalculadas stores a price for every table in _tabelaPrecos,
                // so this lookup finds each ID.
                decimal precoDoProdutoVariacao = tabelaPrecoCalculadas[tabelaDePreco.ID];
                string precoDoProdutoComMoeda = CamposDoProduto.PrecoTabela.ApresentarComMoeda(precoDoProdutoVariacao, produto.Moeda);
                AdicionarItemDetalheVariacao(tabelaDePreco.Nome, precoDoProdutoComMoeda);
            }
        }

        private async Task<Dictionary<int, decimal>> ObterTabelasDePrecoCalculadas(IProduto produtoVariacao)
        {
            Dictionary<int, decimal> tabelasPrecoCalculadas = new Dictionary<int, decimal>();

            // BuscarPrecoProduto runs for every table inside AppTask.Run, and panel rows are added
            // only after the await returns.
            await AppTask.Run(() =>
            {
                foreach (var tabelaDePreco in _tabelaPrecos)
                {
                    decimal precoEmTabela = tabelaDePreco.BuscarPrecoProduto(produtoVariacao);
                    tabelasPrecoCalculadas[tabelaDePreco.ID] = precoEmTabela;
                }
            });

            return tabelasPrecoCalculadas;
        }

        private void AtualizaQuantidadeDoProduto(IProduto produto)
        {
            // The adjusted stock balance is formatted with 2 decimal places.
            AdicionarItemDetalheVariacao("Estoque", Formatacao.NumeroDecimalInteiro(produto.SaldoEstoqueAjustado, 2));
        }
    }
}
