/*
 * Displays one nota fiscal row. Criar inflates cell_nota_fiscal. The constructor finds the child
 * views, sets fixed labels and wires the click handlers once per holder. PreencherDados stores the
 * model and link and refills the texts each time RecyclerView rebinds the holder. The handlers
 * read those stored fields, so each click acts on the last bound nota fiscal and calls the
 * callback the adapter supplied. Visibility of the order controls depends on the order number and
 * its sync flag, and visibility of the PDF controls depends on the PDF link.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Clientes.NotasFiscais;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
    public class NotaFiscalViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextView _tvNumeroNotaFiscal;
        private readonly TextView _tvDataEmissao;
        private readonly TextView _tvValorTotalDaNota;
        private readonly TextView _tvPedidoNumero;
        private readonly ImageView _ivNumeroPedido;
        private readonly TextView _tvPedidoNaoSincronizado;
        private readonly ImageView _ivCopiarLinkPdf;
        private readonly View _vwSeparator2;
        private readonly BotaoPeltaro _btVisualizarPdf;

        /// <summary>
        /// Data of the currently bound row, set in PreencherDados and read by the click handlers;
        /// null before the first bind.
        /// </summary>
        private NotaFiscalModel _notaFiscal;
        private string _linkPdf;
        private readonly TextView _tvNotaFiscal;
        private readonly Action<NotaFiscalModel> _visualizarPdf;
        private readonly Action<string> _copiarLinkPdf;
        private readonly Action<int> _abrirPedido;

        private NotaFiscalViewHolder(View itemView,
            Action<NotaFiscalModel> visualizarPdf,
            Action<string> copiarPdf,
            Action<int> abrirPedido) : base(itemView)
        {
            _visualizarPdf = visualizarPdf;
            _copiarLinkPdf = copiarPdf;
            _abrirPedido = abrirPedido;

            _tvNumeroNotaFiscal = itemView.FindViewById<TextView>(Resource.Id.tv_numero_nota_fiscal);
            _tvDataEmissao = itemView.FindViewById<TextView>(Resource.Id.tv_data_nota_fiscal);
            _tvValorTotalDaNota = itemView.FindViewById<TextView>(Resource.Id.tv_valor_total_nota_fiscal);
            _tvPedidoNumero = itemView.FindViewById<TextView>(Resource.Id.tv_numero_pedido_nota_fiscal);
            _ivNumeroPedido = itemView.FindViewById<ImageView>(Resource.Id.iv_numero_pedido_nota_fiscal);
            _tvPedidoNaoSincronizado = itemView.FindViewById<TextView>(Resource.Id.tv_nao_sincronizado);
            _tvNotaFiscal = itemView.FindViewById<TextView>(Resource.Id.tv_nota_fiscal);
            _ivCopiarLinkPdf = itemView.FindViewById<ImageView>(Resource.Id.iv_copiar_link_visualizar_nota_fiscal);
            _vwSeparator2 = itemView.FindViewById<View>(Resource.Id.vw_separator_2);
            _btVisualizarPdf = itemView.FindViewById<BotaoPeltaro>(Resource.Id.bt_visualizar_pdf);

            _tvNotaFiscal.Text = "Nota Fiscal";
            _tvPedidoNaoSincronizado.Text = "* Não sincronizado";

            ConfigurarBotaoVisualizarPdf();

            // Removing before adding keeps at most one subscription per handler. In a fresh
            // constructor, the removal finds nothing.
            _btVisualizarPdf.OnButtonClickListener -= VisualizarPdfOnClick;
            _btVisualizarPdf.OnButtonClickListener += VisualizarPdfOnClick;

            _ivCopiarLinkPdf.Click -= CopiarLinkPdfOnClick;
            _ivCopiarLinkPdf.Click += CopiarLinkPdfOnClick;
            
            _tvPedidoNumero.Click -= AbrirPedidoOnClick;
            _tvPedidoNumero.Click += AbrirPedidoOnClick;
        }

        private void ConfigurarBotaoVisualizarPdf()
        {
            _btVisualizarPdf.ConfigurarBotao("Visualizar Nota Fiscal", true);
        }

        private void VisualizarPdfOnClick(object sender, BotaoPeltaro.OnButtonClickArgs e)
        {
            // Passes the whole bound model to the callback; a null callback makes the click a
            // no-op.
            _visualizarPdf?.Invoke(_notaFiscal);
        }

        private void CopiarLinkPdfOnClick(object sender, EventArgs e)
        {
            // Uses the link stored at bind time, which may be null or blank.
            _copiarLinkPdf?.Invoke(_linkPdf);
        }

        private void AbrirPedidoOnClick(object sender, EventArgs e)
        {
            // A row without a pedido id opens nothing. The text is made clickable only for synced
            // rows that have an order number.
            if (_notaFiscal.PedidoId is null)
                return;

            _abrirPedido?.Invoke(_notaFiscal.PedidoId.Value);
        }

        public static NotaFiscalViewHolder Criar(ViewGroup parent,
            Action<NotaFiscalModel> visualizarPdf,
            Action<string> copiarLinkPdf,
            Action<int> abrirPedido)
        {
            // The view is inflated without attaching, because RecyclerView adds the view to the
            // parent itself.
            return new NotaFiscalViewHolder(
                LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.cell_nota_fiscal, parent, false),
                visualizarPdf,
                copiarLinkPdf,
                abrirPedido);
        }

        public void PreencherDados(NotaFiscalModel notaFiscalModel)
        {
            _notaFiscal = notaFiscalModel;

            _tvNumeroNotaFiscal.Text = notaFiscalModel.Numero;
            _tvDataEmissao.Text = notaFiscalModel.DataEmissaoFormatada;
            _tvValorTotalDaNota.Text = notaFiscalModel.ValorFormatado;
            _linkPdf = notaFiscalModel.LinkPdf;

            // ConfigurarVisualizarPdf reads _notaFiscal, so it must run after the assignment at
            // the top of this method.
            ConfigurarDadosDoPedido(notaFiscalModel.PedidoNumero, notaFiscalModel.PedidoSincronizado);
            ConfigurarVisualizarPdf();
        }

        /// <summary>
        /// Example: order "123" not synced shows the icon, the number and "* Não sincronizado", is
        /// not clickable, and uses the card description color. Synced, it hides the marker, becomes
        /// clickable and turns orange. A blank number hides the icon, the number and the marker.
        /// </summary>
        private void ConfigurarDadosDoPedido(string pedidoNumero, bool pedidoSincronizado)
        {
            var possuiNumeroPedido = !string.IsNullOrWhiteSpace(pedidoNumero);

            _ivNumeroPedido.ExibirView(possuiNumeroPedido);
            _tvPedidoNumero.ExibirView(possuiNumeroPedido);

            if (possuiNumeroPedido && !pedidoSincronizado)
            {
                _tvPedidoNaoSincronizado.ExibirView(true);
            }
            else
            {
                _tvPedidoNaoSincronizado.ExibirView(false);
            }
            
            _tvPedidoNumero.Text = pedidoNumero;
            _tvPedidoNumero.Clickable = possuiNumeroPedido && pedidoSincronizado;

            // The color depends only on the sync flag, even when the number is hidden.
            var cor = pedidoSincronizado ? Resource.Color.peltaroOrange : Resource.Color.cardDescriptionTextColor;
            _tvPedidoNumero.SetTextColor(_tvPedidoNumero.Context.ObterCor(cor));
        }

        private void ConfigurarVisualizarPdf()
        {
            // A whitespace-only link counts as absent. The view button, the copy icon and the
            // separator are shown or hidden together.
            var possuiLinkPdf = !string.IsNullOrWhiteSpace(_notaFiscal.LinkPdf);
            
            _btVisualizarPdf.ExibirView(possuiLinkPdf);
            _ivCopiarLinkPdf.ExibirView(possuiLinkPdf);
            _vwSeparator2.ExibirView(possuiLinkPdf);
        }
    }
}
