// Stand-in for Sentry.Xamarin's init (Sentry.Xamarin): Init runs the app's configuration on the options and keeps them;
// the SDK is not started, so nothing is sent anywhere.
using System;

namespace Sentry
{
    public class SentryXamarinOptions : SentryOptions
    {
        Func<Breadcrumb, Breadcrumb> antesDoRastro;

        /// <summary>Sentry.Xamarin's BeforeBreadcrumb: the filter each breadcrumb goes through (SetBeforeBreadcrumb).</summary>
        public Func<Breadcrumb, Breadcrumb> BeforeBreadcrumb
        {
            get => antesDoRastro;
            set
            {
                antesDoRastro = value;
                SetBeforeBreadcrumb(value);
            }
        }
    }

    public static class SentryXamarin
    {
        /// <summary>The options the app configured at its last Init.</summary>
        public static SentryXamarinOptions Opcoes { get; private set; }

        public static void Init(Action<SentryXamarinOptions> configureOptions)
        {
            var opcoes = new SentryXamarinOptions();
            configureOptions?.Invoke(opcoes);
            Opcoes = opcoes;
        }
    }
}
