/*
 * Shows an alert dialog with a title and an HTML-formatted message, both passed through the
 * argument bundle by Make. OnCreate copies them into fields, which OnCreateDialog then uses; a
 * missing key yields an empty string.
 */
using Android.App;
using Android.OS;
using AndroidX.Core.Text;
using AndroidX.Fragment.App;

namespace App.Droid.SaldoFlex
{
    public class MensagemErroSaldoFlex : DialogFragment
    {
        private const string BundleKeyTitulo = "BundleKeyTitulo";
        private const string BundleKeyMensagem = "BundleKeyMensagem";
        private string _titulo;
        private string _mensagem;

        public static MensagemErroSaldoFlex Make(string titulo, string mensagem)
        {
            var bundle = new Bundle();
            bundle.PutString(BundleKeyTitulo, titulo);
            bundle.PutString(BundleKeyMensagem, mensagem);

            return new MensagemErroSaldoFlex { Arguments = bundle };
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            InicializarArgumentos();
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            // Legacy mode parses the message as HTML, so markup in it is rendered rather than
            // shown as tags.
            var htmlConvertido = HtmlCompat.FromHtml(_mensagem, HtmlCompat.FromHtmlModeLegacy);
            
            return new AlertDialog.Builder(RequireContext())
                .SetTitle(_titulo)
                .SetMessage(htmlConvertido)
                .SetPositiveButton("Entendi", (s, e) => { })
                .Create();
        }

        private void InicializarArgumentos()
        {
            _titulo = Arguments!.GetString(BundleKeyTitulo, string.Empty);
            _mensagem = Arguments!.GetString(BundleKeyMensagem, string.Empty);
        }
    }
}
