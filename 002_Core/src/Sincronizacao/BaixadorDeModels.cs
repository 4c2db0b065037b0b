/*
 * Downloads one page of records for a synchronized model and reports whether it worked, what came
 * back and whether the server signals more pages. ObterUrlDaApi asks the gateway for the last
 * change date and last synced id, and GerarIdentificacaoMobile adds session and device data to the
 * query string. Two optional headers are then added, and the GET request is retried by Polly. The
 * body is read with the model's own Parser delegate. Every failure inside Baixar is caught and
 * becomes (false, empty, false), so callers never see an exception from it.
 */
namespace Core.Sincronizacao
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Core.Infraestrutura;
    using Core.Infraestrutura.Requisicoes;
    using Core.Infraestrutura.Utils;
    using Flurl.Http;
    using Polly;

    public static class BaixadorDeModels
    {
        /// <summary>
        /// T must match modelSincronizacao.Classe, because it picks which gateway records give the
        /// last change date and last id. The third tuple item is true only when the page had
        /// records and the response header asked for more.
        /// </summary>
        public static async Task<(bool baixouComSucesso, IEnumerable<IModel> dadosBaixados, bool deveBuscarMaisDados)> Baixar<T>(
            ModelSincronizacao modelSincronizacao,
            FlurlClient client,
            string urlBase,
            ISincronizadorGateway gateway)
            where T : class, IModel, new()
        {
            var timer = new Stopwatch();
            timer.Start();

            try
            {
                SincronizacaoLog.ComecouABaixar(modelSincronizacao.Classe.Name);

                var url = urlBase + ObterUrlDaApi<T>(modelSincronizacao, gateway);
                // Both extension methods add headers to the same request and return it. The limit
                // header is added first, then the first-sync header.
                var requisicao = AdicionarHeaderDePrimeiraSincronizacao(RequisicaoFlurl.Criar(url)
                                                                                       .ComCliente(client)
                                                                                       .AdicionarHeaderParaLimitarRegistros(modelSincronizacao));

                // WaitAndRetryAsync(3, ...) allows one attempt plus three retries, each after a
                // fixed 3-second wait, so up to four requests and about 9 seconds of waiting. If
                // the last attempt throws, the exception reaches the catch blocks below.
                var response = await Policy
                                     .Handle<Exception>()
                                     .WaitAndRetryAsync(3, i => TimeSpan.FromSeconds(3))
                                     .ExecuteAsync(async () => await requisicao.GetResponse());

                using var stream = await response.Content.ReadAsStreamAsync();

                // The parser consumes the whole stream; JsonParser and JsonParserItemUnico both
                // dispose it through their StreamReader, and the using here disposes it again.
                var jsonParseado = modelSincronizacao.Parser(stream);

                // An empty page counts as success and always stops paging, even if the
                // extra-requests header says otherwise; no download log is written in that case.
                if (!jsonParseado.Any())
                {
                    return (true, new IModel[0], false);
                }

                timer.Stop();

                SincronizacaoLog.BaixouRegistros(modelSincronizacao.Classe.Name, jsonParseado.Count(), timer.Elapsed, url);

                // Paging continues only while the server sends a positive count in
                // TORBETEC_REQUISICOES_EXTRAS.
                var deveFazerRequisicoesExtras = DeveFazerRequisicoesExtras(response);
                return (true, jsonParseado, deveFazerRequisicoesExtras);
            }
            catch (FalhaNaRequisicaoException)
            { }
            catch (Exception e)
            {
                SincronizacaoLog.FalhaAoBaixar(modelSincronizacao.Classe.Name, e, timer.Elapsed);
            }

            // Both catch blocks reach this point, but FalhaNaRequisicaoException is dropped
            // without a log entry, while any other exception is logged with the elapsed time.
            timer.Stop();

            return (false, new IModel[0], false);
        }

        private static RequisicaoFlurl AdicionarHeaderParaLimitarRegistros(this RequisicaoFlurl requisicao, ModelSincronizacao modelSincronizacao)
        {
            if (!modelSincronizacao.SincronizarCompleto)
            {
                requisicao.AdicionarHeaders(new Dictionary<string, string> { { "TORBETEC-LIMITAR-REGISTROS", "1" } });
            }

            return requisicao;
        }

        private static RequisicaoFlurl AdicionarHeaderDePrimeiraSincronizacao(this RequisicaoFlurl requisicao)
        {
            if (Sessao.sessao.EmpresaLogada.PrimeiraSincronizacao)
            {
                requisicao.AdicionarHeaders(new Dictionary<string, string> { { "PRIMEIRA-SINCRONIZACAO", "1" } });
            }

            return requisicao;
        }

        /// <summary>
        /// The URL is built in this order: identification query, then ultimo_id, then
        /// ultima_atualizacao if it applies, then the model's extra parameters. For example, Url
        /// "clientes" with last id 42 gives
        /// "clientes?tipo_sistema=…&amp;device_tipo=…&amp;ultimo_id=42", followed by any
        /// QueryParameters.
        /// </summary>
        private static string ObterUrlDaApi<T>(ModelSincronizacao modelSincronizacao, ISincronizadorGateway gateway)
            where T : class, IModel, new()
        {
            var ultimaAlteracao = gateway.BuscarDataUltimaAlteracao<T>();
            var idDoUltimoRegistro = gateway.BuscarIdDoUltimoRegistroSincronizado<T>(ultimaAlteracao);
            var urlComDados = GerarIdentificacaoMobile(modelSincronizacao.Url);
            var urlRequisição = CriarUrlRequisicao<T>(modelSincronizacao, urlComDados, ultimaAlteracao, idDoUltimoRegistro);

            return AdicionarParametrosExtrasNaUrl(urlRequisição, modelSincronizacao);
        }

        private static bool DeveFazerRequisicoesExtras(HttpResponseMessage response)
        {
            if (!response.Headers.Contains("TORBETEC_REQUISICOES_EXTRAS"))
            {
                return false;
            }

            // Only the first header value is read. A non-numeric value makes Convert.ToInt32 throw
            // inside Baixar's try, so an already parsed page is then reported as a failure.
            var requisicoesExtra = response.Headers.GetValues("TORBETEC_REQUISICOES_EXTRAS").First();

            return Convert.ToInt32(requisicoesExtra) > 0;
        }

        private static string CriarUrlRequisicao<T>(ModelSincronizacao model, string urlPadrao, DateTime ultimaAlteracao, int idDoUltimoRegistro)
            where T : class, IModel, new()
        {
            // urlPadrao already holds a query string from GerarIdentificacaoMobile, so the id is
            // appended with "&". It is sent even for full syncs.
            var url = $"{urlPadrao}&ultimo_id={idDoUltimoRegistro}";
            if (DeveEnviarUltimaAlteracao<T>(model, ultimaAlteracao))
            {
                // This value is appended after Uri.EscapeUriString has run, so the space between
                // date and time is not escaped here.
                url = $"{url}&ultima_atualizacao={ultimaAlteracao:yyyy-MM-dd HH:mm:ss}";
            }

            return url;
        }

        private static bool DeveEnviarUltimaAlteracao<T>(ModelSincronizacao model, DateTime ultimaAlteracao)
            where T : class, IModel, new()
        {
            // DateTime.MinValue from the gateway counts as "no date", so the parameter is left
            // out.
            return !model.SincronizarCompleto && ultimaAlteracao != DateTime.MinValue;
        }

        private static string GerarIdentificacaoMobile(string urlBase)
        {
            var device = Sessao.sessao.ControlDevice;

            // tipo_sistema is the platform enum value plus 2; for example, value 1 sends 3. The
            // "_" parameter uses the current UTC ticks, so every URL is different. A null device
            // leaves device_id and device_tipo empty.
            var url = $"{urlBase}?tipo_sistema={(int)Sessao.sessao.Plataforma + 2}" +
                            "&versao=" + ApplicationEnvironment.DeviceContext.VersaoAplicativo +
 $"&guid={Sessao.sessao.EmpresaLogada.GuidMobile}&_={DateTime.Now.ToUniversalTime().Ticks}" +
 $"&device_id={device?.GetDeviceID()}&device_tipo={device?.GetTipo()}";

            // EscapeUriString encodes characters such as spaces but keeps "?", "&" and "=", so the
            // query structure stays intact.
            return Uri.EscapeUriString(url);
        }

        private static string AdicionarParametrosExtrasNaUrl(this string url, ModelSincronizacao modelSincronizacao)
        {
            // With null parameters the URL is returned as is. An empty dictionary also returns it
            // unchanged, because string.Join over nothing yields an empty string. Keys and values
            // are appended without escaping.
            if (modelSincronizacao.QueryParameters == null)
            {
                return url;
            }

            var parametros = modelSincronizacao.QueryParameters
                                               .Select(p => "&" + p.Key + "=" + p.Value);

            return url + string.Join(string.Empty, parametros);
        }
    }
}
