/*
 * Opens the dialer with the given number filled in, without placing the call.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;
using App.Droid.Utils;

namespace App.Droid.Navegacao
{
    public static class NavegarParaFazerLigacao
    {
        public static void Executar(Context context, string telefone)
        {
            var gmmIntentUri = Uri.Parse($"tel:{telefone}");
            var mapIntent = new Intent(Intent.ActionDial, gmmIntentUri);

            // No installed app handles the dial intent, so an explanatory dialog is shown instead
            // of starting an activity that cannot resolve.
            if (mapIntent.ResolveActivity(context.PackageManager) == null)
            {
                DialogUtil.ExibirDialogComBotaoFechar(
                    context,
                    "Ação não pode ser executada!",
                    "Nenhum aplicativo de discagem foi encontrado.");
                return;
            }

            context.StartActivity(mapIntent);
        }
    }
}
