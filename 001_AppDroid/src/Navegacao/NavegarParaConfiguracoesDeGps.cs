/*
 * Opens the system location source settings screen, using the shared external-navigation flags so
 * it runs in its own task.
 */
using Android.Content;
using Android.Provider;

namespace App.Droid.Navegacao
{
    public static class NavegarParaConfiguracoesDeGps
    {
        public static void Executar(Context context)
        {
            var intent = new Intent(Settings.ActionLocationSourceSettings);

            NavegacaoService.ConfigurarIntentDeNavegacaoExternaAoApp(intent);

            context.StartActivity(intent);
        }
    }
}
