/*
 * Activity that shows the page named by the "Url" intent extra in a WebView titled from the
 * "Titulo" extra, with JavaScript and DOM storage on. It reports Ok as its result as soon as it is
 * created. A connectivity check toggles between the WebView and a no-internet fragment at creation
 * and on the refresh menu item. The Home button closes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using App.Droid.Utils;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Droid.Views
{
    [Activity(Label = "WebViewActivity")]
    public class WebViewActivity : AppCompatActivity
    {
        private Toolbar _toolbar;
        private WebView _webview;
        private Fragment _semInternet;

        public const string ParametroUrl = "Url";
        public const string ParametroTitulo = "Titulo";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_webview);

            // The fragment comes from the layout and must exist, because its View is dereferenced
            // on every connectivity check.
            _semInternet = SupportFragmentManager.FindFragmentById(Resource.Id.semInternetFragment);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbarPedido);
            SetSupportActionBar(_toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var titulo = Intent.GetStringExtra(ParametroTitulo);

            _toolbar.Title = titulo;
            Title = titulo;

            _webview = FindViewById<WebView>(Resource.Id.webview);
            _webview.Settings.JavaScriptEnabled = true;
            _webview.Settings.DomStorageEnabled = true;

            var url = Intent.GetStringExtra(ParametroUrl);
            // The URL is loaded before connectivity is checked, so the load is requested even
            // offline; the check below only swaps what is visible.
            _webview.LoadUrl(url);

            // Ok is set once at creation and never changed, so the caller receives Ok however the
            // activity ends.
            SetResult(Result.Ok);

            VerificarConexaoComInternetEExibirConteudo();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.webview_activity_menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.refresh:
                    RecarregarWebView();
                    break;
            }

            // The base handler is still called after Home or refresh is handled.
            return base.OnOptionsItemSelected(item);
        }

        private void RecarregarWebView()
        {
            // Reloads only with a connection; otherwise the check has already swapped in the
            // no-internet fragment.
            if (VerificarConexaoComInternetEExibirConteudo())
            {
                _webview.Reload();
            }
        }

        /// <summary>
        /// Returns true and shows the WebView when connected; returns false and shows the
        /// no-internet fragment when not.
        /// </summary>
        private bool VerificarConexaoComInternetEExibirConteudo()
        {
            var conexaoInternet = new ConexaoInternet(ApplicationContext);

            if (conexaoInternet.PossuiConexaoInternet())
            {
                _webview.Visibility = ViewStates.Visible;
                _semInternet.View.Visibility = ViewStates.Gone;

                return true;
            }

            _webview.Visibility = ViewStates.Gone;
            _semInternet.View.Visibility = ViewStates.Visible;

            return false;
        }
    }
}
