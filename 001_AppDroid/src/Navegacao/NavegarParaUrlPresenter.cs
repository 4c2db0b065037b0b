/*
 * Opens a URL in whichever app handles a view intent for it. The presenter keeps the context and
 * URL from the constructor, and Executar builds the intent and starts it.
 */
using System;
using Android.Content;
using Core.Infraestrutura.Utils;

namespace App.Droid.Navegacao
{
    public class NavegarParaUrlPresenter
    {
        private readonly Android.Content.Context _contexto;
        private readonly string _url;

        public NavegarParaUrlPresenter(Android.Content.Context contexto, string url)
        {
            _contexto = contexto;
            _url = url;
        }

        public void Executar()
        {
            // Uri.Parse does not check the URL. An unusable address only shows up when no activity
            // can handle the intent.
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(_url));

            IniciarActivity(_contexto, intent);
        }

        private static void IniciarActivity(Android.Content.Context contexto, Intent intent)
        {
            try
            {
                contexto.StartActivity(intent);
            }
            catch (ActivityNotFoundException exception)
            {
                // When no installed app can open the URL, the error is logged and the call returns
                // without crashing.
                DevLogGateway.LogarErro(exception);
            }
        }
    }
}
