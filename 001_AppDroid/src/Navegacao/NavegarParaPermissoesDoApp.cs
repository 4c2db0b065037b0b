/*
 * Opens this app's settings details screen, then shows a long toast telling the user to tap
 * Permissions.
 */
using Android.Content;

namespace App.Droid.Navegacao;

public static class NavegarParaPermissoesDoApp
{
    public static void Executar(Context context)
    {
        NavegarParaInformacoesDoApp.Executar(context);

        var texto = "Clique em Permissões";

        Android.Widget.Toast.MakeText(context, texto, Android.Widget.ToastLength.Long).Show();
    }
}
