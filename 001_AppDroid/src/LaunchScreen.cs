/*
 * Launcher activity and https deep-link entry point. Each time it resumes, it starts Inicializacao
 * and forwards the incoming data URI and extras as they are. NoHistory keeps it out of the back
 * stack once it is left, and the splash theme covers the time until Inicializacao appears.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using App.Droid.Agenda.Notificacoes;

using App.Droid.Menu;
using App.Droid.Pedidos.ListagemPedidos;
using App.Droid.Usuarios;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Preferencias;
using Core.Administrativo;
using Core.Infraestrutura.UI;
using Core.Sincronizacao;
using Core.Sincronizacao.UI;
using App.Droid.Sincronizacao;
using App.Droid.Utils;
using Core.Administrativo.RecursosBeta;
using Sentry;
using Xamarin.Essentials;
using Core.Infraestrutura.Threading;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using AndroidX.Lifecycle;
using Android.Net;
using App.Droid.Pedidos.ListagemPedidosRefactor;

namespace App.Droid
{
    /// <summary>
    /// The filter accepts verified https links whose path matches a pattern ending in indicadores/;
    /// Inicializacao later splits that path into segments for the listing.
    /// </summary>
    [Activity(Label = "Peltaro", 
        MainLauncher = true, 
        Theme = "@style/Theme.Splash", 
        NoHistory = true, 
        ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        AutoVerify = true,
        DataHost = "app.example",
        DataScheme = "https",
        DataPathPattern = "/.*indicadores/",
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]
    public class LaunchScreen : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Rotation is also locked at runtime, on top of the declared portrait orientation.
            this.RequestedOrientation = ScreenOrientation.Locked;
        }

        protected override void OnResume()
        {
            base.OnResume();
            var inicializacao = new Intent(Android.App.Application.Context, typeof(Inicializacao));
            ConfigurarDataUriNaActivityDeInicializacao(inicializacao);
            ConfigurarExtrasNaActivityDeInicializacao(inicializacao);
            StartActivity(inicializacao);
        }

        void ConfigurarExtrasNaActivityDeInicializacao(Intent inicializacaoIntent)
        {
            // Extras and data are copied only when present, so a plain launcher start sends a bare
            // intent.
            if (Intent.Extras == null) return;
            inicializacaoIntent.PutExtras(Intent.Extras);
        }

        void ConfigurarDataUriNaActivityDeInicializacao(Intent inicializacaoIntent)
        {
            if (Intent.Data == null) return;
            inicializacaoIntent.SetData(Intent.Data);
        }
    }
}
