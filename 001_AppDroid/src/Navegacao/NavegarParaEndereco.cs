/*
 * Opens a map search for the given address through a geo URI, letting the user pick the app from a
 * chooser whose title comes from a resource string.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace App.Droid.Navegacao
{
    public static class NavegarParaEndereco
    {
        public static void Executar(Context context, string endereco)
        {
            var gmmIntentUri = Uri.Parse($"geo:0,0?q={endereco}");
            var mapIntent = new Intent(Intent.ActionView, gmmIntentUri);

            context.StartActivity(Intent.CreateChooser(mapIntent, context.GetString(Resource.String.selecioneNavegador)));
        }
    }
}
