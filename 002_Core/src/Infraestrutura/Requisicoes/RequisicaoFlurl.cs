/*
 * Wraps a single Flurl request in a fluent builder: Criar sets the URL, the chain methods change
 * headers, timeout, client and log filtering on that same request and return it, and one Get or
 * Post method sends it. Every send goes through Send, which accepts any status, turns a
 * non-success status into an exception carrying both bodies, adds URL, verb and headers except
 * Authorization to the exception's Data, and throws whatever TratarExcecaoDoFlurl maps it to.
 */
using Core.Infraestrutura.Utils;
using Flurl.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Requisicoes
{
    public class RequisicaoFlurl
    {
        private readonly IFlurlRequest _requisicao;
        /// <summary>
        /// Handed to TratarExcecaoDoFlurl; while null, failures with a response are logged unless
        /// the status is 401.
        /// </summary>
        private Func<Exception, HttpResponseMessage, bool> _condicaoParaIgnorarLogDeErro;

        /// <summary>
        /// Private so that instances come only from Criar.
        /// </summary>
        private RequisicaoFlurl(string url)
        {
            _requisicao = new FlurlRequest(url);
        }

        public static RequisicaoFlurl Criar(string url)
        {
            return new RequisicaoFlurl(url);
        }

        public RequisicaoFlurl AdicionarHeaders(Dictionary<string, string> headers)
        {
            foreach (var item in headers)
                _requisicao.Headers.Add(item.Key, item.Value);

            return this;
        }

        public RequisicaoFlurl ComTimeout(TimeSpan timeout)
        {
            // Applies the timeout to this request; on expiry Flurl raises a timeout exception,
            // which TratarExcecaoDoFlurl treats as an expected failure.
            _requisicao.WithTimeout(timeout);
            return this;
        }

        public RequisicaoFlurl DesabilitarExpectContinue()
        {
            // DefaultRequestHeaders belong to the HttpClient of the client attached right now, so
            // the change reaches every request that client sends, and a later ComCliente swaps in
            // a client without it.
            _requisicao.Client.HttpClient.DefaultRequestHeaders.ExpectContinue = false;

            return this;
        }

        public RequisicaoFlurl ComCliente(IFlurlClient client)
        {
            _requisicao.WithClient(client);
            return this;
        }

        public RequisicaoFlurl IgnorarLogDeErroQuando(Func<Exception, HttpResponseMessage, bool> condicao)
        {
            // Only the last condition set is kept; it returns true to skip logging.
            _condicaoParaIgnorarLogDeErro = condicao;

            return this;
        }

        public RequisicaoFlurl AdicionarHeadersDeAutenticacao()
        {
            // Requires a logged company in the global session; the Authorization value is later
            // left out of exception data.
            _requisicao.Headers.Add("Authorization", "Basic " + Utils.Sessao.sessao.EmpresaLogada.EmailSenhaCodificado);
            _requisicao.Headers.Add("TORBETEC-EMPRESA", Utils.Sessao.sessao.EmpresaLogada.ID.ToString());

            return this;
        }

        public async Task<T> GetJson<T>(
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            // Deserialization runs inside Send's try, so invalid JSON is enriched and mapped like
            // a failed request.
            return await Send<T>(
                HttpMethod.Get, 
                null,
                async (resposta) => JsonConvert.DeserializeObject<T>(await resposta.Content.ReadAsStringAsync().ConfigureAwait(false)), 
                cancellationToken,
                completionOption);
        }

        public async Task<string> GetString(
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            return await Send<string>(
                HttpMethod.Get,
                null,
                async (resposta) => await resposta.Content.ReadAsStringAsync(),
                cancellationToken,
                completionOption);
        }


        public async Task<HttpResponseMessage> GetResponse(
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            return await Send<HttpResponseMessage>(
                HttpMethod.Get,
                null,
                async (resposta) => await Task.FromResult(resposta),
                cancellationToken,
                completionOption);
        }

        public async Task<byte[]> GetBytes(
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            return await Send<byte[]>(
                HttpMethod.Get,
                null,
                async (resposta) => await resposta.Content.ReadAsByteArrayAsync(),
                cancellationToken,
                completionOption);
        }

        public async Task<string> PostJson(
            string json,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            // The string is sent as is, encoded as UTF-8 with content type application/json; the
            // reply body comes back as a string.
            var requestContent = new StringContent(json, Encoding.UTF8, "application/json");

            return await Send<string>(
                HttpMethod.Post,
                requestContent,
                async (resposta) => await resposta.Content.ReadAsStringAsync(),
                cancellationToken,
                completionOption);
        }

        public async Task<T> PostJson<T>(
            string json,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            var requestContent = new StringContent(json, Encoding.UTF8, "application/json");

            return await Send<T>(
                HttpMethod.Post,
                requestContent,
                async (resposta) => JsonConvert.DeserializeObject<T>(await resposta.Content.ReadAsStringAsync()),
                cancellationToken,
                completionOption);
        }

        public async Task<byte[]> PostJsonByteArray(
            string json,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            var requestContent = new StringContent(json, Encoding.UTF8, "application/json");

            return await Send<byte[]>(
                HttpMethod.Post,
                requestContent,
                async (resposta) => await resposta.Content.ReadAsByteArrayAsync(),
                cancellationToken,
                completionOption);
        }

        /// <summary>
        /// formatarResposta turns a successful reply into the caller's type; it runs only for
        /// success statuses and inside the try, so its errors get the same handling.
        /// </summary>
        private async Task<T> Send<T>(
            HttpMethod method, 
            HttpContent httpContent, 
            Func<HttpResponseMessage, Task<T>> formatarResposta, 
            CancellationToken cancellationToken = default(CancellationToken),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            // Stays null when SendAsync throws before a reply, such as on timeout or network
            // failure, and TratarExcecaoDoFlurl then always logs unexpected failures.
            HttpResponseMessage retorno = null;
            var conteudoDaRequisicao = string.Empty; 
            var conteudoDaResposta = string.Empty; 

            try
            {
                // Stops Flurl from throwing on 4xx and 5xx, so the status check below can capture
                // both bodies first.
                _requisicao.AllowAnyHttpStatus();
                var resposta = await _requisicao.SendAsync(method, httpContent, cancellationToken, completionOption).ConfigureAwait(false);
                retorno = resposta.ResponseMessage;

                if (!retorno.IsSuccessStatusCode)
                {
                    // Bodies are read only on failure and only for the exception data; on other
                    // errors both stay empty strings.
                    if (httpContent != null)
                        conteudoDaRequisicao = await httpContent.ReadAsStringAsync();

                    if (retorno?.Content != null)
                        conteudoDaResposta = await retorno.Content.ReadAsStringAsync();

                    // A plain Exception, not a FlurlHttpException, so TratarExcecaoDoFlurl classes
                    // error statuses as unexpected failures.
                    throw new Exception(retorno.ReasonPhrase);
                }


                return await formatarResposta.Invoke(retorno);
            }
            catch (Exception ex)
            {
                AdicionaDadosDaRequisicaoNaExcecao(ex, _requisicao);
                AdicionarDadosDaRespostaNaExcecao(ex, new Dictionary<string, string>() 
                { 
                    { "DadosEnviados", conteudoDaRequisicao },
                    { "DadosRecebidos", conteudoDaResposta }
                });
                // Always throws a new exception from TratarExcecaoDoFlurl, never the caught one.
                throw TratarExcecaoDoFlurl.Executar(ex, retorno, _condicaoParaIgnorarLogDeErro);
            }
        }

        /// <summary>
        /// Exception.Data.Add throws on a key already present, as when the same exception is
        /// enriched twice or two headers share a name; the empty catch swallows that and skips the
        /// remaining entries.
        /// </summary>
        public static void AdicionaDadosDaRequisicaoNaExcecao(Exception ex, IFlurlRequest requisicao)
        {
            try
            {
                ex.Data.Add("Url", requisicao.Url);
                ex.Data.Add("HttpMethod", requisicao.Verb);
                foreach (var header in requisicao.Headers)
                {
                    //Header de autenticacao sera pulado para nao ir queimar email e senha do usuario na tela de erros interno.
                    if (header.Name == "Authorization")
                        continue;

                    ex.Data.Add($"Header-{header.Name}", header.Value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same duplicate-key behavior: an existing DadosEnviados or DadosRecebidos key stops the
        /// loop silently.
        /// </summary>
        public static void AdicionarDadosDaRespostaNaExcecao(Exception excecao, Dictionary<string, string> dados)
        {
            try
            {
                foreach (var dado in dados)
                {
                    excecao.Data.Add(dado.Key, dado.Value);
                }
            }
            catch
            {
            }
        }

    }
}
