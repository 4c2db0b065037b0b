/*
 * Holds the constants for deep links: extra key, https scheme, host and a path pattern.
 */
namespace App.Droid.Utils
{
    static class ConfiguracoesDeepLink
    {
        internal const string IdParametroExtra = "aberturaDeepLink";
        internal const string Protocolo = "https";
        internal const string Host = "app.peltaro.com";
        /// <summary>
        /// Here .* matches any run of characters, so /a/indicadores/ also fits.
        /// </summary>
        internal const string FiltroIndicadoresIntent = "/.*indicadores/";
    }
}
