/*
 * Shows a dialog with the current, all-items and forecast flex balances of a catalog quote. Make
 * packs a view state into the fragment arguments, OnCreate rebuilds the view state from them, and
 * OnViewCreated binds the views and then calls AtribuirViewState, which writes the formatted text
 * and state colors. Because everything travels through Arguments, the dialog can be rebuilt from
 * the same bundle when the framework recreates the fragment.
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
    public class DetalheSaldoFlexCatalogoOrcamento : DialogFragment
    {
        private const string BundleSaldoAtual = "BundleSaldoAtual";
        private const string BundleSaldoTodosItens = "BundleSaldoTodosItens";
        private const string BundleSaldoPrevisto = "BundleSaldoPrevisto";
        private const string BundleStatusDoPedido = "BundleStatusDoPedido";
        private const string TodosOSItensDoPedidoLabel = "todos os itens do pedido";
        private const int CorPadrao = Resource.Color.cor_principal;
        /// <summary>
        /// Filled in OnCreate, so it is already set when OnViewCreated reaches AtribuirViewState.
        /// </summary>
        private DialogDetalhesSaldoFlexCatalogoOrcamentoViewState _viewState = null!;

        private TextView _saldoAtualView { get; set; } = null!;
        private TextView _saldoTodosItensView { get; set; } = null!;
        private Group _saldoDosDemaisItensGrupoView { get; set; } = null!;
        private TextView _saldoPrevistoView { get; set; } = null!;
        private Button _fecharView { get; set; } = null!;

        /// <summary>
        /// Bundle has no decimal slot, so each balance goes in as a double and ObterViewState
        /// converts it back. For example, 12.34m is stored as 12.34 and read back as 12.34m, but
        /// digits beyond what a double holds are lost.
        /// </summary>
        public static DetalheSaldoFlexCatalogoOrcamento Make(
            DialogDetalhesSaldoFlexCatalogoOrcamentoViewState viewState)
        {
            var bundle = new Bundle();

            bundle.PutDouble(BundleSaldoAtual, Convert.ToDouble(viewState.SaldoAtual));
            bundle.PutDouble(BundleSaldoTodosItens, Convert.ToDouble(viewState.SaldoTodosItens));
            bundle.PutDouble(BundleSaldoPrevisto, Convert.ToDouble(viewState.SaldoPrevisto));
            // The status is stored as its integer value and cast back to StatusDoPedido when read.
            bundle.PutInt(BundleStatusDoPedido, (int)viewState.StatusDoPedido);

            return new DetalheSaldoFlexCatalogoOrcamento { Arguments = bundle };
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
            _saldoTodosItensView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_dos_demais_itens_valor)!;
            _saldoDosDemaisItensGrupoView = view.FindViewById<Group>(Resource.Id.dialogDetalhesSaldoFlexItemNoOrcamentoGrupo)!;
            _saldoPrevistoView = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_previsto_valor)!;
            _fecharView = View.FindViewById<Button>(Resource.Id.dialog_detalhes_saldo_fechar)!;
            // The group with this id is hidden and the label of the other-items row is replaced,
            // so the value view found by the other-items id shows the all-items balance instead.
            _saldoDosDemaisItensGrupoView.Visibility = ViewStates.Gone;
            view.FindViewById<TextView>(Resource.Id.dialog_detalhes_label_saldo_dos_demais_itens)!.Text = TodosOSItensDoPedidoLabel;

            _fecharView.Click += (_, _) => Dismiss();

            AtribuirViewState();
        }

        /// <summary>
        /// A missing key falls back to zero for each balance and to StatusDoPedido.Orcamento for
        /// the status. Arguments must be set, as Make does, or the null-forgiving access throws.
        /// </summary>
        private DialogDetalhesSaldoFlexCatalogoOrcamentoViewState ObterViewState()
        {
            return new DialogDetalhesSaldoFlexCatalogoOrcamentoViewState
            {
                SaldoAtual = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoAtual, 0)),
                SaldoTodosItens = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoTodosItens, 0)),
                SaldoPrevisto = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldoPrevisto, 0)),
                StatusDoPedido = (StatusDoPedido)Arguments!.GetInt(BundleStatusDoPedido, (int)StatusDoPedido.Orcamento)
            };
        }

        private void AtribuirViewState()
        {
            _saldoAtualView.Text = ObterSaldoFlexFormatadoUseCase.Executar(_viewState.SaldoAtual);
            _saldoTodosItensView.Text = ObterSaldoFlexFormatadoUseCase.ExecutarComSinalPositivo(_viewState.SaldoTodosItens);
            _saldoPrevistoView.Text = ObterSaldoFlexFormatadoUseCase.Executar(_viewState.SaldoPrevisto);

            // When ObterCorDoSaldoFlexUseCase finds neither credit nor debit, the all-items
            // balance falls back to the neutral state color, while the current and forecast
            // balances fall back to cor_principal.
            _saldoTodosItensView.SetTextColor(ObterCorDoEstadoUsandoSaldoDoItem(_viewState.SaldoTodosItens));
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
            var resource = ObterCorDoSaldoFlexUseCase.ObterColorResource(valor, CorPadrao);

            return ColorService.ObterColorStateList(Context!, resource);
        }
    }
}
