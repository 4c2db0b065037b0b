/*
 * Turns a failed HTTP call into the message the API sent back, when there is one. Executar accepts
 * only WebException or FalhaNaRequisicaoException and requires status 400. It then reads the
 * response body as text and parses it as JSON with mensagem and tipo_erro fields. Every other case
 * returns null.
 */
using Core.Sincronizacao;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Core.Infraestrutura.MensagensDeApi
{
    public static class ObterErroDaApiUseCase
    {
        public static async Task<ResultadoMensagemDeApi> Executar(Exception excecao)
        {
            if (!(excecao is WebException) && !(excecao is Requisicoes.FalhaNaRequisicaoException))
            {
                return null;
            }

            // Both exception kinds are checked for status 400 before the body is read. Any other
            // status, or a missing response, returns null without touching the stream.
            if (!EhBadRequest(excecao))
            {
                return null;
            }

            return ObterMensagemDaApi(await ObterResposta(excecao));
        }

        private static async Task<string> ObterResposta(Exception exception)
        {
            // Starts empty, so a FalhaNaRequisicaoException without Resposta yields an empty
            // string. ObterMensagemDaApi turns that into null, the same as the null returned for a
            // WebException without a stream.
            var resposta = "";

            if (exception is WebException exceptionWeb)
            {
                using var streamDeRetorno = exceptionWeb.Response?.GetResponseStream();

                if (streamDeRetorno == null)
                {
                    return null;
                }

                resposta = new StreamReader(streamDeRetorno).ReadToEnd();
            }
            else if (exception is Requisicoes.FalhaNaRequisicaoException falhaNaRequisicaoException)
            {
                if (falhaNaRequisicaoException.Resposta != null)
                {
                    return await falhaNaRequisicaoException.Resposta.Content.ReadAsStringAsync();
                }
            }

            return resposta;
        }

        private static bool EhBadRequest(Exception exception)
        {
            if (exception is WebException exceptionWeb)
            {
                // A Response that is not an HttpWebResponse has no status code here, so it counts
                // as not 400.
                return exceptionWeb.Response is HttpWebResponse response && (int)response.StatusCode == 400;
            }
            else if (exception is Requisicoes.FalhaNaRequisicaoException falhaNaRequisicaoException)
            {
                return falhaNaRequisicaoException.Resposta != null
                    && (int)falhaNaRequisicaoException.Resposta.StatusCode == 400;
            }

            return false;
        }

        /// <summary>
        /// Example: the body {"mensagem":"Acesso negado","tipo_erro":"colaborador_bloqueado"} gives
        /// ColaboradorBloqueado with that message. The same body with any other tipo_erro gives
        /// ErroMensagemDaApi. A blank mensagem, or text that is not JSON, gives null.
        /// </summary>
        private static ResultadoMensagemDeApi ObterMensagemDaApi(string resposta)
        {
            if (string.IsNullOrWhiteSpace(resposta))
            {
                return null;
            }

            try
            {
                var respostaDaApi = JsonConvert.DeserializeObject<RespostaDaApi>(resposta);

                if (string.IsNullOrWhiteSpace(respostaDaApi.Mensagem))
                {
                    return null;
                }

                return new ResultadoMensagemDeApi
                {
                    Status = ObterStatusPeloTipoErro(respostaDaApi.TipoErro),
                    Mensagem = respostaDaApi.Mensagem
                };
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Null or any other value maps to the generic
        /// API-message status.
        /// </summary>
        private static StatusSincronizacao ObterStatusPeloTipoErro(string tipoErro)
        {
            if (tipoErro == "colaborador_bloqueado")
            {
                return StatusSincronizacao.ColaboradorBloqueado;
            }

            return StatusSincronizacao.ErroMensagemDaApi;
        }
    }

    public class RespostaDaApi
    {
        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }

        [JsonProperty("tipo_erro")]
        public string TipoErro { get; set; }
    }
}
