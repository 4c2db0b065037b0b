/*
 * Holds direct references to the views of the order summary's general-information row, so binding
 * code can set totals, weight, average discount, flex balance and the info card without looking
 * views up again. Every lookup happens once, in the constructor, against this row's own itemView.
 * The constructor also turns the bulk-discount button click and the flex-balance panel click into
 * the holder's two events. Whoever binds the holder subscribes to those events to react to the
 * clicks.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using Core.Pedidos;
using Core.Estoque;

namespace App.Droid.Pedidos
{
    public class InformacoesGeraisViewHolder : RecyclerView.ViewHolder
    {
        public readonly TextView QuantidadeDeItens;
        public readonly TextView TotalPedidoQuantidade;
        public readonly TextView TotalEmProdutos;
        public readonly TextView TotalEmImpostos;
        public readonly LinearLayout PainelTotalEmImpostos;
        public readonly TextView ValorDoFrete;
        public readonly LinearLayout PainelValorDoFrete;
        public readonly View PainelPesoBruto;
        public readonly View PainelPrecoMedioPorQuilo;
        public readonly View PainelDescontoMedio;
        public readonly View PainelSaldoFlex;
        public readonly TextView SaldoFlexLabel;
        public readonly TextView SaldoFlex;
        public readonly AppCompatImageView SaldoFlexIndicador;
        public readonly TextView PesoBrutoTotal;
        public readonly TextView DescontoOuAcrescimoMedioLabel;
        public readonly TextView DescontoMedio;
        public readonly TextView PrecoMedioPorQuilo;
        public readonly View PainelInformacoes;
        /// <summary>
        /// Unlike the readonly fields above, this field and InfoMessageCard can be reassigned after
        /// construction.
        /// </summary>
        public Button BotaoDescontosEmLote;
        public InfoMessageCard InfoMessageCard;
        /// <summary>
        /// Both events are raised with the clicked view as sender. If nothing is subscribed, a
        /// click does nothing because of the null-conditional invoke.
        /// </summary>
        public event EventHandler DescontosEmLoteClicado;
        public event EventHandler SaldoFlexClicado;

        /// <summary>
        /// Lookups search only inside itemView. An id that also exists in another row layout still
        /// resolves to this row's view.
        /// </summary>
        public InformacoesGeraisViewHolder(View itemView) : base(itemView)
        {
            PainelInformacoes = itemView.FindViewById<View>(Resource.Id.lay_painel_informacoes);
            PainelDescontoMedio = itemView.FindViewById<View>(Resource.Id.lay_painel_desconto_medio);
            TotalPedidoQuantidade = itemView.FindViewById<TextView>(Resource.Id.tv_total_pedido_quantidade);
            QuantidadeDeItens = itemView.FindViewById<TextView>(Resource.Id.tv_quantidade_de_itens);
            TotalEmProdutos =itemView.FindViewById<TextView>(Resource.Id.tv_total_em_produtos);
            TotalEmImpostos = itemView.FindViewById<TextView>(Resource.Id.tv_total_em_impostos);
            PainelTotalEmImpostos = itemView.FindViewById<LinearLayout>(Resource.Id.painel_total_em_impostos);
            ValorDoFrete = itemView.FindViewById<TextView>(Resource.Id.tv_total_em_frete);
            PainelValorDoFrete = itemView.FindViewById<LinearLayout>(Resource.Id.painel_total_em_frete);
            PainelPesoBruto = itemView.FindViewById<View>(Resource.Id.lay_painel_peso_bruto);
            PainelPrecoMedioPorQuilo = itemView.FindViewById<View>(Resource.Id.lay_painel_preco_medio_por_quilo);
            PesoBrutoTotal = itemView.FindViewById<TextView>(Resource.Id.tv_peso_bruto_total);
            DescontoOuAcrescimoMedioLabel = itemView.FindViewById<TextView>(Resource.Id.tv_label_desconto_medio);
            DescontoMedio = itemView.FindViewById<TextView>(Resource.Id.tv_desconto_medio);
            PrecoMedioPorQuilo = itemView.FindViewById<TextView>(Resource.Id.tv_preco_medio_por_quilo);
            PainelSaldoFlex = itemView.FindViewById<View>(Resource.Id.lay_painel_saldo_flex);
            SaldoFlexLabel = itemView.FindViewById<TextView>(Resource.Id.tv_saldo_flex_label);
            SaldoFlex = itemView.FindViewById<TextView>(Resource.Id.tv_saldo_flex_valor);
            SaldoFlexIndicador = itemView.FindViewById<AppCompatImageView>(Resource.Id.ivIndicadorSaldoFlex);

            BotaoDescontosEmLote = itemView.FindViewById<Button>(Resource.Id.b_descontos_em_lote);
            // The forwarding handlers are attached once per holder, in the constructor. When
            // RecyclerView rebinds this holder to another position, no extra handlers pile up;
            // binding code only has to change its subscriptions to the events.
            BotaoDescontosEmLote.Click += (sender, args) =>
            {
                DescontosEmLoteClicado?.Invoke(sender, args);
            };

            // The whole flex-balance panel is the click target, not just its value text or
            // indicator.
            PainelSaldoFlex.Click += (sender, args) =>
            {
                SaldoFlexClicado?.Invoke(sender, args);
            };

            InfoMessageCard = itemView.FindViewById<InfoMessageCard>(Resource.Id.infoMessageCard);
        }
    }
}
