/*
 * Returns the application's base address, chosen by sandbox mode alone. Unlike the API address, no
 * environment variable can override it here.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;
using Flurl;

namespace Core.Infraestrutura.Requisicoes
{
    public class ObterUrlDaAplicacao
    {
        public const string UrlPadrao = "https://app.plataforma-vendas.example/";
        public const string UrlSandbox = "https://sandbox.plataforma-vendas.example/";

        [Obsolete("Executar() está obsoleto, utilize o ExecutarAsync()")]
        public static string Executar()
        {
            if (!EstaEmModoSandbox.Executar())
            {
                return UrlPadrao;
            }

            return UrlSandbox;
        }

        [Obsolete("Executar(string url) está obsoleto, utilize o ExecutarAsync(string url)")]
        public static string Executar(string url)
        {
            return Url.Combine(Executar(), url);
        }

        /// <summary>
        /// Calls the obsolete synchronous method on AppTask.Run, so the sandbox check runs off the
        /// caller's thread.
        /// </summary>
        public static async Task<string> ExecutarAsync(string url)
        {
            return await AppTask.Run(() => Url.Combine(Executar(), url));
        }
    }
}
