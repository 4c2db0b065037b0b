/*
 * Opens the system app-details settings screen for the calling context's own package.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;

namespace App.Droid.Navegacao;

public static class NavegarParaInformacoesDoApp
{
    public static void Executar(Context context)
    {
        var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
        // The settings action identifies the target app by a "package" scheme URI, so no fragment
        // is needed.
        var uri = Uri.FromParts("package", context.PackageName, null);

        intent.SetData(uri);

        NavegacaoService.ConfigurarIntentDeNavegacaoExternaAoApp(intent);

        context.StartActivity(intent);
    }
}
