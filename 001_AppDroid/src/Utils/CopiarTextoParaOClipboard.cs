/*
 * Puts plain text with a label on the system clipboard, replacing its current content; the service
 * is looked up by the name "clipboard".
 */
using Android.Content;

namespace App.Droid.Utils
{
    public static class CopiarTextoParaOClipboard
    {
        public static void Executar(Context context, string label, string texto)
        {
            var clipboard = (ClipboardManager)context.GetSystemService("clipboard");
            var clipData = ClipData.NewPlainText(label, texto);
            clipboard.PrimaryClip = clipData;
        }
    }
}
