/*
 * Caches the views of one order item row in the summary list: name, total, quantity, action icon,
 * flex balance, grid list with its "ver mais" button, stock panel, product image, total quantity,
 * subtotal with profitability icon, and divider. All lookups run once in the constructor against
 * this row's itemView, so rebinding a recycled row does not search the view tree again. Unlike the
 * general-information holder, this one attaches no click handlers. The fields are readonly public
 * references, and binding code sets their content and visibility.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils.Componentes;
using AndroidX.ConstraintLayout.Widget;
using Core.Pedidos;
using Core.Estoque;
using AndroidX.AppCompat.Widget;

namespace App.Droid.Pedidos
{
    public class ResumoItensPedidoViewHolder : RecyclerView.ViewHolder
    {
        public readonly TextView NomeItemPedido;
        public readonly TextView ValorTotalItemPedido;
        public readonly TextView QuantidadeItemPedido;
        public readonly LinearLayout IconeAcaoItemPedido;
        public readonly ConstraintLayout LayoutSaldoFlex;
        public readonly AppCompatImageView IndicadorSaldoFlex;
        public readonly TextView ValorSaldoFlex;
        public readonly LinearLayout PainelListaGrades;
        public readonly Button BotaoPainelGradeVerMais;
        public readonly LinearLayout PainelEstoque;
        public readonly ImageView IvProduto;
        public readonly ConstraintLayout ClQuantidadeTotal;
        public readonly TextView TvQuantidadeTotal;
        public readonly ImageView IvRentabilidadeSubtotal;
        public readonly TextView TvSubotal;
        public readonly View VwResumoDivider;

        /// <summary>
        /// Ids such as ivIndicadorSaldoFlex and tv_saldo_flex_valor also appear in the
        /// general-information row. Each lookup searches only this itemView, so the two rows do not
        /// conflict.
        /// </summary>
        public ResumoItensPedidoViewHolder(View itemView) : base(itemView)
        {
            NomeItemPedido = itemView.FindViewById<TextView>(Resource.Id.NomeItemPedido);
            ValorTotalItemPedido = itemView.FindViewById<TextView>(Resource.Id.ValorTotalItemPedido);
            QuantidadeItemPedido = itemView.FindViewById<TextView>(Resource.Id.QuantidadeItemPedido);
            IconeAcaoItemPedido = itemView.FindViewById<LinearLayout>(Resource.Id.IconeAcaoItemPedido);
            LayoutSaldoFlex = itemView.FindViewById<ConstraintLayout>(Resource.Id.layout_saldo_flex);
            IndicadorSaldoFlex = itemView.FindViewById<AppCompatImageView>(Resource.Id.ivIndicadorSaldoFlex);
            ValorSaldoFlex = itemView.FindViewById<TextView>(Resource.Id.tv_saldo_flex_valor);
            PainelListaGrades = itemView.FindViewById<LinearLayout>(Resource.Id.painel_listagem_grades);
            BotaoPainelGradeVerMais = itemView.FindViewById<Button>(Resource.Id.B_painel_grade_ver_mais);
            PainelEstoque = itemView.FindViewById<LinearLayout>(Resource.Id.lay_painel_estoque);
            IvProduto = itemView.FindViewById<ImageView>(Resource.Id.iv_produto);
            ClQuantidadeTotal = itemView.FindViewById<ConstraintLayout>(Resource.Id.clQuantidadeTotal);
            TvQuantidadeTotal = itemView.FindViewById<TextView>(Resource.Id.tvQuantidadeTotal);
            IvRentabilidadeSubtotal = itemView.FindViewById<ImageView>(Resource.Id.ivRentabilidadeSubtotal);
            TvSubotal = itemView.FindViewById<TextView>(Resource.Id.tvSubtotal);
            VwResumoDivider = itemView.FindViewById<View>(Resource.Id.vw_resumo_divider);
        }
    }
}
