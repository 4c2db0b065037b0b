/*
 * Binds one product variation row of the grade: name, optional code, net price, a struck-through
 * table price when promotion discounts exist, stock, quantity, unit, selection checkbox and an
 * icon. Tapping the row toggles the product's selection in the view model, then asks the item
 * editor to position the list at this row. Tapping the icon opens an image carousel, but only when
 * the product has an image path. The models from the last AtualizarDados are kept in fields
 * because both click handlers read them when the tap happens, not when the row is bound.
 */
using Android.Content;
using Android.Graphics.Drawables;

namespace App.Droid.Pedidos.GradeV3
{
    using System;
    using System.Linq;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Core.Pedidos.Modelo;
    using Core.Pedidos.Modelo.ItemPedido;
    using Core.Pedidos.ViewModels;
    using ModeloProduto = Core.Pedidos.Modelo.ModeloProduto;

    public class GradeV3ProdutoVariacaoViewHolder : RecyclerView.ViewHolder
    {
        private readonly ViewGroup _parent;
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        private readonly IEdicaoDeItemV3 _edicaoDeItemV3;
        private readonly CheckBox _checkbox;
        private readonly ImageView _imagemProduto;
        private readonly TextView _nomeProduto;
        private readonly TextView _idVariacaoProduto;
        private readonly TextView _precoProduto;
        private readonly TextView _estoqueProduto;
        private readonly TextView _quantidadeProduto;
        private readonly TextView _unidadeProduto;
        private readonly TextView _precoOriginalDoProduto;

        /// <summary>
        /// Both are set by AtualizarDados and read by the click handlers, and both are null before
        /// the first bind.
        /// </summary>
        private ModeloItemPedido _modeloItemPedido;
        private ModeloProduto _modeloProduto;

        public GradeV3ProdutoVariacaoViewHolder(
            View itemView,
            ViewGroup parent,
            IEdicaoGradeViewModel edicaoGradeViewModel,
            IEdicaoDeItemV3 edicaoDeItemV3) : base(itemView)
        {
            _parent = parent;
            _edicaoGradeViewModel = edicaoGradeViewModel;
            _checkbox = itemView.FindViewById<CheckBox>(Resource.Id.cb_produto_item_selecionado);
            _imagemProduto = itemView.FindViewById<ImageView>(Resource.Id.imagemProduto);
            _nomeProduto = itemView.FindViewById<TextView>(Resource.Id.itemVariacaoNomeProduto);
            _idVariacaoProduto = itemView.FindViewById<TextView>(Resource.Id.codigoProduto);
            _precoProduto = itemView.FindViewById<TextView>(Resource.Id.itemVariacaoPreco);
            _estoqueProduto = itemView.FindViewById<TextView>(Resource.Id.estoqueProdutos);
            _quantidadeProduto = itemView.FindViewById<TextView>(Resource.Id.itemVariacaoQuantidade);
            _unidadeProduto = itemView.FindViewById<TextView>(Resource.Id.unidade);
            _precoOriginalDoProduto = itemView.FindViewById<TextView>(Resource.Id.itemVariacaoPrecoOriginal);
            _edicaoDeItemV3 = edicaoDeItemV3;
            // Subscribed once here rather than in AtualizarDados, since the handler reads
            // _modeloProduto at click time and needs no rebinding.
            _imagemProduto.Click += ImagemProdutoOnClick;
        }

        public void AtualizarDados(ModeloProduto modeloProduto, ModeloItemPedido modeloItemPedido)
        {
            _modeloProduto = modeloProduto;
            _nomeProduto.Text = _modeloProduto.Nome;

            var existeFref = !string.IsNullOrWhiteSpace(_modeloProduto.Codigo);
            _idVariacaoProduto.Visibility = existeFref ? ViewStates.Visible : ViewStates.Gone;
            _idVariacaoProduto.Text = _modeloProduto.Codigo;

            if (modeloItemPedido.DescontosDePromocao.Any())
            {
                _precoOriginalDoProduto.Visibility = ViewStates.Visible;
                _precoOriginalDoProduto.Text = modeloItemPedido.ProdutoPrecoTabelaComMoeda;
                // The strike flag is only ever added. Without a promotion the view is Gone, so a
                // flag left over from an earlier bind is never visible.
                _precoOriginalDoProduto.PaintFlags = _precoOriginalDoProduto.PaintFlags | PaintFlags.StrikeThruText;
            }
            else
            {
                _precoOriginalDoProduto.Visibility = ViewStates.Gone;
            }

            _precoProduto.Text = modeloItemPedido.PrecoLiquidoFormatadoComMoeda;

            // Stock is shown only when the formatted stock text is not blank and
            // RepresentadaControlaEstoque returns true. Otherwise the view is Gone and its old
            // text and color are left as they were.
            var existeEstoque = !string.IsNullOrWhiteSpace(modeloItemPedido.EstoqueFormatado) &&
                                _edicaoGradeViewModel.RepresentadaControlaEstoque();

            _estoqueProduto.Visibility = existeEstoque ? ViewStates.Visible : ViewStates.Gone;

            if (existeEstoque)
            {
                _estoqueProduto.Text = modeloItemPedido.EstoqueFormatado;
                // Stock of zero or below gets one color and positive stock gets the other. For
                // example, Estoque 0 or -3 picks the first color and 5 picks the second.
                var estoqueCor = modeloProduto.Estoque <= 0 ? "#E53935" : "#757575";
                _estoqueProduto.SetTextColor(Color.ParseColor(estoqueCor));
            }

            _quantidadeProduto.Text = modeloItemPedido?.QuantidadeFormatada;
            // A QuantidadeCalculada above zero picks the first color and anything else picks the
            // second. For example, 2 picks the first and 0 picks the second.
            var quantidadeCor = (modeloItemPedido?.QuantidadeCalculada ?? 0) > 0 ? "#212121" : "#E0E0E0";
            _quantidadeProduto.SetTextColor(Color.ParseColor(quantidadeCor));

            var existeUnidade = !string.IsNullOrWhiteSpace(modeloProduto.Unidade);
            _unidadeProduto.Visibility = existeUnidade ? ViewStates.Visible : ViewStates.Gone;
            _unidadeProduto.Text = modeloProduto.Unidade;

            // The checked state is read from the view model by ProdutoId on every bind, so a
            // recycled row reflects the selection for its new product rather than its previous
            // one.
            _checkbox.Checked = _edicaoGradeViewModel.EstaSelecionado(modeloItemPedido.ProdutoId);
            _modeloItemPedido = modeloItemPedido;

            CarregarImagemOuCorDoProduto();

            ItemView.Click -= AoSelecionarItemPedidoGrade;
            ItemView.Click += AoSelecionarItemPedidoGrade;
        }

        private void AbrirCarrosselDeImagens(ModeloProduto modeloProduto)
        {
            // A product with no image path opens nothing, so tapping a color circle or folder icon
            // does nothing.
            if (modeloProduto == null || string.IsNullOrWhiteSpace(modeloProduto.CaminhoDaImagem))
            {
                return;
            }

            _edicaoDeItemV3.AbrirCarrosselDeImagens(modeloProduto.Id);
        }

        private void AoSelecionarItemPedidoGrade(object sender, EventArgs e)
        {
            // Acts as a toggle: a selected product is deselected and any other is selected, keyed
            // by the ProdutoId of the item bound last.
            if (_edicaoGradeViewModel.EstaSelecionado(_modeloItemPedido.ProdutoId))
            {
                _edicaoGradeViewModel.RemoverSelecaoProduto(_modeloItemPedido.ProdutoId);
            }
            else
            {
                _edicaoGradeViewModel.SelecionarProduto(_modeloItemPedido.ProdutoId);
            }

            // BindingAdapterPosition is read at click time, after the selection has changed, so it
            // gives the row's current position in its adapter.
            _edicaoDeItemV3.PosicioneItemNaListagem(BindingAdapterPosition);
        }

        private void CarregarImagemOuCorDoProduto()
        {
            // Both background and image are cleared first, because a recycled view may still hold
            // the previous product's image or color circle.
            _imagemProduto.Background = null;
            _imagemProduto.SetImageDrawable(null);

            // The image path takes priority, then the color, then the folder icon. A product with
            // both an image and a color gets only the image.
            if (!string.IsNullOrWhiteSpace(_modeloProduto.CaminhoDaImagem))
            {
                Utils.ImagemService
                    .Make(_parent.Context)
                    .Carregar(_modeloProduto.CaminhoDaImagem)
                    .Em(_imagemProduto);
            }
            else if (!string.IsNullOrWhiteSpace(_modeloProduto.Cor))
            {
                var circulo = new GradientDrawable();
                // Cor is stored without the hash, so "1A2B3C" becomes "#1A2B3C" before parsing.
                circulo.SetColor(Color.ParseColor($"#{_modeloProduto.Cor}"));
                circulo.SetCornerRadius(24f);
                _imagemProduto.Background = circulo;
            }
            else
            {
                _imagemProduto.SetImageResource(Resource.Drawable.icone_pasta_aberta);
            }
        }

        private void ImagemProdutoOnClick(object sender, EventArgs e)
        {
            AbrirCarrosselDeImagens(_modeloProduto);
        }
    }
}
