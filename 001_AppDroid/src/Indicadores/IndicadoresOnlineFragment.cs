using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using Core.Administrativo.BloqueioDeColaborador;
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using System;
using System.Threading.Tasks;

namespace App.Droid.Indicadores
{

    public class IndicadoresOnlineFragment : Fragment
    {
        Android.Webkit.WebView _webView;
        ProgressBar _progressBar;

        public IndicadoresOnlineFragment()
            : base()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.IndicadoresOnline, container, false);

            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.rvProgressBar);

            _webView = view.FindViewById<WebView>(Resource.Id.serviceLightSummary);
            // JavaScript and DOM storage are turned on here, before CarregarPaginaIndicadoresAsync
            // loads any URL.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.SetWebViewClient(new CustomWebViewClient(_progressBar));

            return view;
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            // The async load is started through TaskExceptions.TentarExecutar instead of being
            // awaited, because this lifecycle override returns void.
            TaskExceptions.TentarExecutar(CarregarPaginaIndicadoresAsync());
        }

        async Task CarregarPaginaIndicadoresAsync()
        {
            // The block check comes first, so no page request is made for a blocked collaborator.
            var bloqueado = await BloqueioDeColaboradorServiceFactory.Make().VerificarAsync();
            if (bloqueado.IsBloqueado)
            {
                new global::App.Droid.Pedidos.Presenter.NavegarParaTelaDeLoginPresenter(Context).InformarColaboradorBloqueado(bloqueado.MensagemDeErro);
                return;
            }

            // The Sincronizador is built from the logged-in company's encoded credentials, so
            // Sessao.sessao.EmpresaLogada must already be set.
            var sincronizador = new Sincronizador(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado);
            var url = sincronizador.GerarIdentificacaoMobile(ObterUrlDaApi.Executar("indicadores-mobile"));

            // These headers go only with this first request. Links followed later through the
            // client's LoadUrl carry none.
            _webView.LoadUrl(url, new System.Collections.Generic.Dictionary<string, string>
            {
                { "MEUSPEDIDOS-EMPRESA", Sessao.sessao.EmpresaLogada.ID.ToString() },
                { "Authorization",  "Basic " + Sessao.sessao.EmpresaLogada.EmailSenhaCodificado }
            });
        }

        /// <summary>
        /// Turns off the app cache and clears the WebView cache; passing true also clears cached
        /// files on disk.
        /// </summary>
        void LimparCache()
        {
            _webView.Settings.SetAppCacheEnabled(false);
            _webView.ClearCache(true);
        }

        /// <summary>
        /// Shares the fragment's progress bar, showing it when a page starts and hiding it when the
        /// page finishes.
        /// </summary>
        class CustomWebViewClient : WebViewClient
        {
            private readonly ProgressBar _progressBar;
            public CustomWebViewClient(ProgressBar progressBar) => _progressBar = progressBar;
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                _progressBar.Visibility = ViewStates.Visible;
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                _progressBar.Visibility = ViewStates.Gone;
            }
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // Null arguments fall back to the default decision.
                if (view == null || request == null)
                {
                    return base.ShouldOverrideUrlLoading(view, request);
                }

                var url = request.Url.ToString();
                if (url.StartsWith("whatsapp://"))
                {
                    try
                    {
                        Intent sendIntent = new Intent("android.intent.action.SEND");
                        sendIntent.SetType("text/plain");
                        sendIntent.SetPackage("com.whatsapp");

                        // The message is the text query parameter, decoded by ParseQueryString. A
                        // missing parameter gives null.
                        var text = System.Web.HttpUtility.ParseQueryString(request.Url.EncodedQuery).Get("text");
                        sendIntent.PutExtra(Intent.ExtraText, text);

                        // If no app handles the intent, StartActivity throws
                        // ActivityNotFoundException, which is swallowed. The link is still
                        // reported as handled.
                        view.Context.StartActivity(sendIntent);
                    }
                    catch (ActivityNotFoundException)
                    {
                    }
                    return true;
                }

                // Loading the URL here and returning true keeps navigation inside this WebView
                // instead of handing it to another app.
                view.LoadUrl(url);
                return true;
            }
        }
    }
}
