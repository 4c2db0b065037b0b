/*
 * Shows a dialog with a single message about an order's flex balance and colors the balance amount
 * inside that message. The balance and its type travel through the argument bundle from Make to
 * OnCreate. AtribuirViewState then writes either plain text or a colored span, depending on the
 * balance.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.SaldoFlex.UI;
using App.Droid.SaldoFlex.Usecases;

namespace App.Droid.SaldoFlex
{
    public class DialogDetalhesSaldoFlexPedido : DialogFragment
    {
        private DialogDetalhesSaldoFlexPedidoViewState _viewState = null!;
        private const string BundleSaldo = "BundleSaldo";
        private const string BundleTipo = "BundleTipo";
        private const int CorEstadoCredito = Resource.Color.cor_estado_credito;
        private const int CorEstadoDebito = Resource.Color.cor_estado_debito;

        private TextView _mensagem = null!;
        private Button _fecharView { get; set; } = null!;

        /// <summary>
        /// The type enum is stored as its integer value and ObterViewState casts it back, using 0
        /// when the key is missing; a missing balance reads as zero.
        /// </summary>
        public static DialogDetalhesSaldoFlexPedido Make(DialogDetalhesSaldoFlexPedidoViewState viewState)
        {
            var bundle = new Bundle();

            bundle.PutDouble(BundleSaldo, Convert.ToDouble(viewState.Saldo));
            bundle.PutInt(BundleTipo, (int)viewState.Tipo);

            return new DialogDetalhesSaldoFlexPedido { Arguments = bundle };
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _viewState = ObterViewState();
        }

        public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            return inflater!.Inflate(Resource.Layout.dialog_detalhes_saldoflex_pedido, container, false);
        }
        
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _mensagem = view.FindViewById<TextView>(Resource.Id.dialog_detalhes_saldo_mensagem)!;
            _fecharView = View.FindViewById<Button>(Resource.Id.dialog_detalhes_saldo_fechar)!;

            _fecharView.Click += (_, _) => Dismiss();

            AtribuirViewState();
        }

        private DialogDetalhesSaldoFlexPedidoViewState ObterViewState()
        {
            return new DialogDetalhesSaldoFlexPedidoViewState
            {
                Saldo = Convert.ToDecimal(Arguments!.GetDouble(BundleSaldo, 0)),
                Tipo = (DialogDetalhesSaldoFlexPedidoViewState.SaldoTipo)Arguments!.GetInt(BundleTipo, 0)
            };
        }

        private void AtribuirViewState()
        {
            var mensagem = _viewState.ObterMensagemFormatada();

            // A zero balance gets the plain message with no color.
            if (_viewState.Saldo == 0M)
            {
                _mensagem.Text = mensagem;
                return;
            }

            var textoFormatado = ObterMensagemFormatadaComCor(mensagem);
            _mensagem.TextFormatted = textoFormatado;
        }

        /// <summary>
        /// Colors only the first ordinal match of SaldoFormatado in the message. For "Saldo: 5,00"
        /// with SaldoFormatado "5,00", inicio is 7 and fim is 11, so the span covers the four
        /// amount characters. When there is no match, inicio is -1 and the text is returned without
        /// a span.
        /// </summary>
        private SpannableStringBuilder ObterMensagemFormatadaComCor(string mensagem)
        {
            // The color comes from the balance state, with the neutral color as fallback.
            var cor = ObterCorDoSaldoFlexUseCase.ObterColor(RequireContext(), _viewState.Saldo);

            var inicio = mensagem.IndexOf(_viewState.SaldoFormatado, StringComparison.Ordinal);
            var fim = inicio + _viewState.SaldoFormatado.Length;
            
            var textoFormatado = new SpannableStringBuilder(mensagem);
            
            if (inicio != -1)
            {
                // ExclusiveExclusive keeps text later inserted at either edge of the amount out of
                // the color span.
                textoFormatado.SetSpan(
                    new ForegroundColorSpan(cor),
                    inicio,
                    fim,
                    SpanTypes.ExclusiveExclusive
                );
            }

            return textoFormatado;
        }
    }
}
