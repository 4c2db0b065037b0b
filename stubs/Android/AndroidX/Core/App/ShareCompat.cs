// Stand-in for AndroidX.Core.App.ShareCompat (androidx.core): builds the ACTION_SEND intent (type, text, streams) and its
// chooser to share content with other apps.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class ShareCompat : Java.Lang.Object
    {
        ShareCompat() { }

        public class IntentBuilder : Java.Lang.Object
        {
            readonly Context contexto;
            /// <summary>
            /// Only the action is set here; the real builder also adds extras naming the calling
            /// package to the intent.
            /// </summary>
            readonly Intent intent = new Intent(Intent.ActionSend);
            readonly List<Android.Net.Uri> arquivos = new List<Android.Net.Uri>();
            string tituloDoSeletor;

            public IntentBuilder(Context launchingContext) { contexto = launchingContext; }

            public static IntentBuilder From(Android.App.Activity launchingActivity) => new IntentBuilder(launchingActivity);

            public IntentBuilder SetType(string mimeType) { intent.SetType(mimeType); return this; }
            public IntentBuilder SetText(string text) { intent.PutExtra(Intent.ExtraText, text); return this; }
            public IntentBuilder SetSubject(string subject) { intent.PutExtra(Intent.ExtraSubject, subject); return this; }
            public IntentBuilder SetChooserTitle(string title) { tituloDoSeletor = title; return this; }
            public IntentBuilder SetChooserTitle(int resId) => SetChooserTitle(contexto.GetString(resId));

            public IntentBuilder SetStream(Android.Net.Uri streamUri)
            {
                arquivos.Clear();
                if (streamUri != null) arquivos.Add(streamUri);
                return this;
            }

            public Intent Intent
            {
                get
                {
                    var resultado = new Intent(intent);
                    if (arquivos.Count > 0)
                    {
                        resultado.PutExtra(Intent.ExtraStream, arquivos[0]);
                        resultado.AddFlags(ActivityFlags.GrantReadUriPermission);
                    }
                    return resultado;
                }
            }

            public Intent CreateChooserIntent() => Intent.CreateChooser(Intent, tituloDoSeletor);

            public void StartChooser() => contexto.StartActivity(CreateChooserIntent());
        }
    }
}
