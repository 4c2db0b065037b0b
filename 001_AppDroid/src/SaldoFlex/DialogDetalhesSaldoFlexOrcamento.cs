/*
 * Shows a dialog detailing the flex balance around one quote item: the current balance, the other
 * items, the item itself and the forecast. Make writes these four decimals and the order status
 * into the argument bundle, OnCreate reads them back into the view state, and OnViewCreated binds
 * the views before AtribuirViewState sets formatted text and colors. It inflates the same
 * dialog_detalhes_saldoflex layout as the catalog dialog, but leaves the other-items group's
 * visibility as the layout defines it. It also fills the view with id
 * dialog_detalhes_saldo_dos_demais_itens with the other-items balance.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Core.Pedidos;
using Core.SaldoFlex.UI;
using Core.SaldoFlex.Usecases;
using App.Droid.SaldoFlex.Usecases;
using App.Droid.Utils;

namespace App.Droid.SaldoFlex
{
    public class DialogDetalhesSaldoFlexOrcamento : DialogFragment
    {
        private const string BundleSaldoAtual = "BundleSaldoAtual";
        private const string BundleSaldoDosDemaisItens = "BundleSaldoDosDemaisItens";
        private const string BundleSaldoDoItem = "BundleSaldoDoItem";
        private const string BundleSaldoPrevisto = "BundleSaldoPrevisto";
        private const string BundleStatusDoPedido = "BundleStatusDoPedido";
        private const int CorDefault = Resource.Color.cor_principal;
        /// <summary>
        /// Built in OnCreate from Arguments and read in AtribuirViewState, which runs later in the
        /// lifecycle from OnViewCreated.
        /// </summary>
        private DialogDetalhesSaldoFlexItemOrcamentoViewState _viewState = null!;

        private TextView _saldoAtualView { get; set; } = null!;
        private TextView _saldoDosDemaisItensView { get; set; } = null!;
        private Group _saldoDosDemaisItensGrupoView { get; set; } = null!;
        private TextView _saldoDoItemView { get; set; } = null!;
        private TextView _saldoPrevistoView { get; set; } = null!;
        private Button _fecharView { get; set; } = null!;

        /// <summary>
        /// Each decimal is stored as a double because Bundle has no decimal type. ObterViewState
        /// reverses this with Convert.ToDecimal, so a value such as 7.5m survives the round trip
        /// exactly, but precision beyond a double's is dropped.
        /// </summary>
        public static DialogDetalhesSaldoFlexOrcamento Make(
            DialogDetalhesSaldoFlexItemOrcamentoViewState viewState)
        {
            var bundle = new Bundle();

            bundle.PutDouble(BundleSaldoAtual, Convert.ToDouble(viewState.SaldoAtual));
            bundle.PutDouble(BundleSaldoDosDemaisItens, Convert.ToDouble(viewState.SaldoDosDemaisItens));
            bundle.PutDouble(BundleSaldoDoItem, Convert.ToDouble(viewState.SaldoDoItem));
            bundle.PutDouble(BundleSaldoPrevisto, Convert.ToDouble(viewState.SaldoPrevisto));
            bundle.PutInt(BundleStatusDoPedido, (int)viewState.StatusDoPedido);

            return new DialogDetalhesSaldoFlexOrcamento { Arguments = bundle };
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _viewState = ObterViewState();
        }

        public override View? OnCreateView(
            LayoutInflater? inflater,
            ViewGroup? container,
            Bundle? savedInstanceState)
        {
            return inflater!.Inflate(Resource.Layout.dialog_detalhes_saldoflex, container, false);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _saldoAtualView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_atual_valor)!;
            _saldoDosDemaisItensView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_dos_demais_itens)!;
            _saldoDosDemaisItensGrupoView = view.FindViewById<Group>(Resource.Id.dialogDetalhesSaldoFlexItemNoOrcamentoGrupo)!;
            // The item's own balance goes into the view whose id names the other-items value,
            // while the other-items balance uses the view without the _valor suffix.
            _saldoDoItemView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_dos_demais_itens_valor)!;
            _saldoPrevistoView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_previsto_valor)!;
            _fecharView = View.FindViewById<Button>(Resource.Id.dialog_detalhes_saldo_fechar)!;

            _fecharView.Click += (_, _) => Dismiss();

            AtribuirViewState();
        }

        /// <summary>
        /// Keys absent from Arguments give zero balances and StatusDoPedido.Orcamento. A fragment
        /// created without Make has null Arguments and throws here.
        /// </summary>
        private DialogDetalhesSaldoFlexItemOrcamentoViewState ObterViewState()
        {
            return new DialogDetalhesSaldoFlexItemOrcamentoViewState
            {
                SaldoAtual = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoAtual, 0)),
                SaldoDosDemaisItens = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoDosDemaisItens, 0)),
                SaldoDoItem = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoDoItem, 0)),
                SaldoPrevisto = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoPrevisto, 0)),
                StatusDoPedido = (StatusDoPedido)Arguments!.GetInt(BundleStatusDoPedido, (int)StatusDoPedido.Orcamento)
            };
        }

        private void AtribuirViewState()
        {
            _saldoAtualView.Text = ObterSaldoFlexFormatadoUseCase.Executar(_viewState.SaldoAtual);
            // The two item-level values use ExecutarComSinalPositivo and the two account-level
            // balances use Executar.
            _saldoDosDemaisItensView.Text = ObterSaldoFlexFormatadoUseCase.ExecutarComSinalPositivo(_viewState.SaldoDosDemaisItens);
            _saldoDoItemView.Text = ObterSaldoFlexFormatadoUseCase.ExecutarComSinalPositivo(_viewState.SaldoDoItem);
            _saldoPrevistoView.Text = ObterSaldoFlexFormatadoUseCase.Executar(_viewState.SaldoPrevisto);

            // When the balance state is neither credit nor debit, item-level values fall back to
            // the neutral color and the current and forecast balances fall back to cor_principal.
            _saldoDosDemaisItensView.SetTextColor(ObterCorDoEstadoUsandoSaldoDoItem(_viewState.SaldoDosDemaisItens));
            _saldoDoItemView.SetTextColor(ObterCorDoEstadoUsandoSaldoDoItem(_viewState.SaldoDoItem));
            _saldoAtualView.SetTextColor(ObterCorDoEstadoUsandoSaldoDoColaborador(_viewState.SaldoAtual));
            _saldoPrevistoView.SetTextColor(ObterCorDoEstadoUsandoSaldoDoColaborador(_viewState.SaldoPrevisto));
        }

        private Android.Content.Res.ColorStateList ObterCorDoEstadoUsandoSaldoDoItem(decimal valor)
        {
            var resource = ObterCorDoSaldoFlexUseCase.ObterColorResource(
                valor,
                Resource.Color.cor_estado_neutro);

            return ColorService.ObterColorStateList(Context!, resource);
        }

        private Android.Content.Res.ColorStateList ObterCorDoEstadoUsandoSaldoDoColaborador(decimal valor)
        {
            var resource = ObterCorDoSaldoFlexUseCase.ObterColorResource(valor, CorDefault);

            return ColorService.ObterColorStateList(Context!, resource);
        }
    }
}
