/*
 * Shows an order's tracking information in one of two forms. When the text is a URL, only the link
 * is shown and tapping it opens the URL. Otherwise only the code is shown, together with a copy
 * button. Blank input hides the whole root view. The child views are looked up once, in the
 * constructor, from the root passed in.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;
using Android.Widget;
using App.Droid.Utils;
using Core.Infraestrutura.Validacao;
using Core.Pedidos.CamposCustom;

namespace App.Droid.Pedidos.ModoVisualizacaoPedidoViews
{
    public sealed class RastreamentoView
    {
        private readonly Android.Views.ViewGroup _root;
        private readonly Android.Widget.LinearLayout _painelCodigoRastreamento;
        private readonly Android.Widget.TextView _linkRastreamento;
        private readonly Android.Widget.TextView _codigoRastreamento;
        private readonly Android.Widget.ImageView _copiarCodigoRastreamento;

        public RastreamentoView(Android.Views.ViewGroup root)
        {
            _root = root;
            _painelCodigoRastreamento = _root.FindViewById<Android.Widget.LinearLayout>(Resource.Id.painelCodigoRastreamento);
            _linkRastreamento = _root.FindViewById<Android.Widget.TextView>(Resource.Id.painelLinkRastreamento);
            _codigoRastreamento = _root.FindViewById<Android.Widget.TextView>(Resource.Id.textRastreamento);
            _copiarCodigoRastreamento = _root.FindViewById<Android.Widget.ImageView>(Resource.Id.imageCopiar);
        }
        
        /// <summary>
        /// Handlers are attached with +=, so each call adds another click handler rather than
        /// replacing the previous one.
        /// </summary>
        public void Popular(string rastreamento)
        {
            if(string.IsNullOrWhiteSpace(rastreamento))
            {
                _root.Visibility = Android.Views.ViewStates.Gone;
                return;
            }

            if (TextoEhUmaUrl.Executar(rastreamento))
            {
                _painelCodigoRastreamento.Visibility = Android.Views.ViewStates.Gone;
                // The lambda captures the text, so the click opens the URL passed to this call.
                _linkRastreamento.Click += (_, _) => AbrirLinkDeRastreamento(rastreamento);
                return;        
            }

            _linkRastreamento.Visibility = Android.Views.ViewStates.Gone;
            _codigoRastreamento.Text = rastreamento;
            _copiarCodigoRastreamento.Click += (_, _) => CopiarCodigoDeRastreamento(rastreamento);
        }

        private void AbrirLinkDeRastreamento(string rastreamento)
        {
            Intent intent = new Intent(Intent.ActionView);
            // ACTION_VIEW with the parsed URI lets the system choose an app that can open it.
            intent.SetData(Uri.Parse(rastreamento));
            _root.Context.StartActivity(intent);
        }

        private void CopiarCodigoDeRastreamento(string rastreamento)
        {
            // The first string is the label stored with the clip; the toast that follows confirms
            // the copy.
            CopiarTextoParaOClipboard.Executar(_root.Context, "Código de rastreamento", rastreamento);
            Toast.MakeText(_root.Context, "Código de rastreamento copiado", ToastLength.Short).Show();
        }
    }
}
