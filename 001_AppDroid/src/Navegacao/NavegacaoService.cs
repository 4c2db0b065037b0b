/*
 * Adds flags so an external screen opens in a new task, leaves no history behind and stays out of
 * recents.
 */
using Android.Content;

namespace App.Droid.Navegacao
{
    public static class NavegacaoService
    {
        public static void ConfigurarIntentDeNavegacaoExternaAoApp(Intent intent)
        {
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.NoHistory);
            intent.AddFlags(ActivityFlags.ExcludeFromRecents);
        }
    }
}
