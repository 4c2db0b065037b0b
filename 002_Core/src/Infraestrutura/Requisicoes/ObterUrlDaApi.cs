/*
 * Picks the API base address and joins relative paths onto it. The URL_DA_API environment variable
 * comes first, then sandbox mode decides between the two constants. The async versions run the
 * same choice on AppTask.Run.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;
using Flurl;

namespace Core.Infraestrutura.Requisicoes
{
    public static class ObterUrlDaApi
    {
        public const string UrlPadrao = "https://app.plataforma-vendas.example/api/";
        public const string UrlSandbox = "https://sandbox.plataforma-vendas.example/api/";

        /// <summary>
        /// An API address set on the host (environment variable URL_DA_API) takes the place of both constants.
        /// </summary>
        public static string UrlConfigurada => Environment.GetEnvironmentVariable("URL_DA_API");

		public static string Executar()
		{
            // The variable is read on every call. Any non-null value wins, an empty string
            // included.
            if (UrlConfigurada != null) return UrlConfigurada;
            if (!EstaEmModoSandbox.Executar())
            {
                return UrlPadrao;
            }

            return UrlSandbox;
		}

        public static async Task<string> ExecutarAsync()
        {
            return await AppTask.Run(() => UrlConfigurada ?? (EstaEmModoSandbox.Executar() ? UrlSandbox : UrlPadrao));
        }

		/// <summary>
		/// Flurl's Url.Combine merges the slashes at the join, so a base ending in "api/" plus
		/// "/verificar_online/" gives "api/verificar_online/".
		/// </summary>
		public static string Executar(string url)
		{
            return Url.Combine(Executar(), url);
		}

        public static async Task<string> ExecutarAsync(string url)
        {
            var urlBase = await ExecutarAsync();
            return Url.Combine(urlBase, url);
        }
    }
}
