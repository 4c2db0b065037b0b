// Stand-in for the Android part of Xamarin.Essentials.Platform: the current activity and the application context come
// from the device (Android.Host.Dispositivo); permission results are handed on to Essentials' pending requests.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        static Application aplicacao;

        public static void Init(Application application)
        {
            aplicacao = application;
        }

        public static void Init(Activity activity, Bundle bundle)
        {
            aplicacao = activity.Application ?? aplicacao;
        }

        public static Activity CurrentActivity => Android.Host.Dispositivo.AtividadeAtual;

        public static Context AppContext => (Context)aplicacao ?? Android.Host.Dispositivo.Aplicacao;

        /// <summary>Essentials' RequestAsync answers at once on this host (Permissions), so no request is ever pending here.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
