/*
 * Holds the four text views of one affected-item row and fills them from a view model. The views
 * are looked up once in the constructor, so rebinding a recycled row during scrolling only sets
 * text.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Core.PoliticasComerciais.DescontosEmLote;

namespace App.Droid.Politicas.DescontosEmLote
{
    public class PoliticaRegraAplicadaItensRecyclerViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _nomeProduto;
        private readonly AppCompatTextView _codigoProduto;
        private readonly AppCompatTextView _desconto;
        private readonly AppCompatTextView _descontoLabel;
        public PoliticaRegraAplicadaItensRecyclerViewHolder(View itemView) : base(itemView)
        {
            _nomeProduto = itemView.FindViewById<AppCompatTextView>(Resource.Id.politicas_desconto_em_lote_itens_nome_produto);
            _codigoProduto = itemView.FindViewById<AppCompatTextView>(Resource.Id.politicas_desconto_em_lote_itens_cod_produto);
            _desconto = itemView.FindViewById<AppCompatTextView>(Resource.Id.politicas_desconto_em_lote_itens_desconto);
            _descontoLabel = itemView.FindViewById<AppCompatTextView>(Resource.Id.politica_descontos_em_lote_label);
        }

        public void AtribuirViewModel(RegraAplicadaItemViewModel viewModel)
        {
            _nomeProduto.Text = viewModel.NomeDoItem;
            _codigoProduto.Text = viewModel.CodigoDoItem;
            // The discount text comes already formatted from the view model, while the label
            // beside it is shown as stored.
            _desconto.Text = viewModel.ObterDescontoFormatado();
            _descontoLabel.Text = viewModel.DescontoLabel;
        }
    }
}
