/*
 * Provides the pieces shared by the synchronizers: fixed user messages and timeouts, the gateway
 * and Basic credentials passed in by subclasses, HTTP request builders that add the authorization
 * and company headers, URL building for incremental downloads, and progress reporting. The device
 * ID and type are read from the session's control device once, during construction, and added to
 * each URL that GerarIdentificacaoMobile builds. Progress goes through a static event, so one
 * subscriber receives reports from every synchronizer instance. The weight and interpolation
 * helpers turn per-model counts into the scale that ProgressoSincronizacaoEventArgs caps at 100.
 */
using Core.Administrativo.BloqueioDaConta;
using Core.Administrativo.CriarConta;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Transportadoras;
using Flurl.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using static Core.Infraestrutura.Utils.ApplicationEnvironment;
using static Core.Infraestrutura.Utils.Sessao;

namespace Core.Sincronizacao
{
    /// <summary>
    /// Signature of the static progress event; handlers receive the event args directly, with no
    /// sender.
    /// </summary>
    public delegate void ProgressoSincronizacaoHandler(ProgressoSincronizacaoEventArgs e);
    public abstract class SincronizadorBase
    {
        protected const String MensagemEmailOuSenhaIncorretos = "E-mail ou senha incorretos";
        protected const String MensagemMultiContaSincronizado = "Multicontas sincronizado!";
        protected const String MensagemErroImprevisto = "Ocorreu um erro imprevisto. Por favor, tente novamente dentro de alguns minutos. Caso o erro continue, entre em contato com nosso suporte técnico.";
        protected const String MensagemErroConexaoComInternet = "Por favor, verifique a conexão com a Internet.";
        protected const String MensagemErroParseJson = "ExecutarMetodoServidor: Não conseguiu fazer Parse do JSON retornado pelo servidor.";
        protected const String MensagemErroEnviarRegistros = "Não foi possível enviar o registro. Por favor, tente novamente dentro de alguns minutos. Caso o erro continue, entre em contato com nosso suporte técnico.";
        protected const String MensagemInsiraUmItemPedido = "Insira no mínimo 1 item no pedido antes de enviar.";
        protected const String MensagemPedidoEnviadoComSucesso = "O pedido foi enviado com sucesso.";
        protected const String MensagemEmailEnviadoComSucesso = "O email foi enviado com sucesso.";
        protected const String MensagemErroAoEnviarPedido = "Nao foi possível enviar o pedido. Por favor, tente novamente. Caso o erro persista, entre em contato através do email contato@suporte.example.";
        protected const String MensagemContaCadastradaComSucesso = "Conta cadastrada com sucesso.";
        protected const String MensagemErroDeCadastro = "Erro de cadastro";
        protected const String MensagemDadosAtualizadoComSucesso = "Os dados foram atualizados com sucesso.";
        protected const String MensagemNaoFoiPossivelBuscarOsDados = "Não foi possível buscar os dados. Verifique a sua conexão com à internet e tente novamente.";

        protected const int NoveMinutosEmMilisegundos = 9 * (60 * 1000);
        protected const int VinteSegundosEmMilisegundo = 20 * 1000; //20seg
        private const int UmMinutoEmMilisegundos = 1 * (60 * 1000); //1 min
        private const int TresMinutosEmMilisegundos = 3 * (60 * 1000); //3 mins

        protected readonly ISincronizadorGateway SincronizadorGateway;

        protected const int LimiteMaximoDeConexoes = 5;
        protected const int TempoEmQueConexaoFicaraAbertaParaSerReutilizada = 500;
        /// <summary>
        /// Selects instance members declared on the type itself, public or not, and excludes
        /// inherited ones. Because this constant is named BindingFlags, that name refers to the
        /// constant inside the class, so the enum members have to be written fully qualified.
        /// </summary>
        public const BindingFlags BindingFlags = System.Reflection.BindingFlags.DeclaredOnly |
                                                 System.Reflection.BindingFlags.Instance |
                                                 System.Reflection.BindingFlags.Public |
                                                 System.Reflection.BindingFlags.NonPublic;

        protected readonly string AuthBasic;
        private String _deviceId = String.Empty;
        private TipoAparelho _tipo;
        protected Action<Exception> _exceptionHandler;

        /// <summary>
        /// The event is static, so all instances share its subscribers, and they stay referenced
        /// until they unsubscribe.
        /// </summary>
        public static event ProgressoSincronizacaoHandler ProgressoSincronizacao;

        protected SincronizadorBase(ISincronizadorGateway sincronizadorGateway, string authBasic, Action<Exception> exceptionHandler)
        {
            SincronizadorGateway = sincronizadorGateway;
            AuthBasic = authBasic;
            this._exceptionHandler = exceptionHandler;
            ConfigurarControlDevice();
        }

        private void ConfigurarControlDevice()
        {
            // Without a control device in the session, _deviceId stays empty and _tipo keeps its
            // default, and the URLs carry those values.
            if (sessao.ControlDevice != null)
            {
                _deviceId = sessao.ControlDevice.GetDeviceID();
                _tipo = sessao.ControlDevice.GetTipo();
            }
        }

        [Obsolete("User o método GerarIdentificacaoMobile.Executar")]
        public string GerarIdentificacaoMobile(string urlBase)
        {
            // The base URL must not already contain a query string, because "?" is appended here.
            // tipo_sistema is the platform's integer value plus 2, and "_" holds the current UTC
            // ticks so each URL differs from the last. EscapeUriString escapes characters such as
            // spaces but leaves & and = intact, so the query structure is kept.
            return Uri.EscapeUriString(
                $"{urlBase}?tipo_sistema={(int)sessao.Plataforma + 2}&versao={DeviceContext.VersaoAplicativo}&guid={sessao.EmpresaLogada.GuidMobile}&_={DateTime.Now.ToUniversalTime().Ticks}&device_id={_deviceId}&device_tipo={_tipo}");
        }

        protected Double CalcularProgressoRelativo(IEnumerable<ModelSincronizacao> models, ModelSincronizacao model)
        {
            // Calcula o progresso relativo que o Model comporá no total.
            Decimal totalDePeso = Convert.ToDecimal(models.Select(m => m.Peso).Sum());

            // This is the model's share of 100 by weight. With weights 2, 3 and 5 the total is 10,
            // so a model weighing 3 gets 300 / 10 = 30. The division is done in double, so a total
            // of zero yields infinity or NaN instead of throwing.
            return (Double)(model.Peso * 100) / (Double)totalDePeso;
        }

        protected RequisicaoFlurl CriarRequisicaoServidor(String url)
        {
            // Flurl variant: it sends the Basic credentials and the logged-in company's ID as
            // headers, sets a one-minute timeout, and skips the Expect: 100-continue handshake, so
            // the body is sent without waiting for an interim response.
            return RequisicaoFlurl
                    .Criar(url)
                    .AdicionarHeaders(new Dictionary<string, string>
                    {
                        {"Authorization", "Basic " + AuthBasic},
                        {"TORBETEC-EMPRESA", sessao.EmpresaLogada.ID.ToString()}
                    })
                    .ComTimeout(TimeSpan.FromMinutes(1))
                    .DesabilitarExpectContinue();
        }

        public HttpWebRequest CriarRequisicaoServidor(string url, string metodo)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = metodo;
            req.Headers.Add("Authorization", "Basic " + AuthBasic);
            req.Headers.Add("TORBETEC-EMPRESA", sessao.EmpresaLogada.ID.ToString());
            // Timeout is in milliseconds, which matches the one-minute timeout of the Flurl
            // variant.
            req.Timeout = UmMinutoEmMilisegundos;
            // ServicePoint is shared by requests to the same host, so disabling 100-continue here
            // also affects other HttpWebRequests to that server.
            req.ServicePoint.Expect100Continue = false;

            return req;
        }

        protected string CriarUrlRequisicao<T>(ModelSincronizacao model, Boolean deveRealizarSincronizacaoPorCompleto)
            where T : class, IModel, new()
        {
            string urlRequisicao = GerarIdentificacaoMobile(ObterUrlDaApi.Executar(model.Url));
            var ultimaAtualizacao = BuscarDataUltimaAlteracao<T>(model.Classe.FullName);
            // An incremental download is requested only when a full sync is not forced and a real
            // last-update date exists. DateTime.MinValue and MaxValue both count as no date, and
            // then the full list is requested.
            if (!deveRealizarSincronizacaoPorCompleto && ultimaAtualizacao != DateTime.MinValue &&
                ultimaAtualizacao != DateTime.MaxValue)
            {
                // The date uses dashes and a 24-hour clock (HH), and it is appended with & because
                // GerarIdentificacaoMobile already opened the query string.
                urlRequisicao = String.Format("{0}&ultima_atualizacao={1:yyyy-MM-dd HH:mm:ss}",
                    urlRequisicao, ultimaAtualizacao);
            }

            return urlRequisicao;
        }

        protected virtual DateTime BuscarDataUltimaAlteracao<T>(string nomeDaClasse) where T : class, IModel, new()
        {
            // The default implementation looks up by T alone and does not read nomeDaClasse.
            return SincronizadorGateway.BuscarDataUltimaAlteracao<T>();
        }

        protected void ApagarArquivo(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        protected void ValidarECriarEstruturaDePastasDasImagensDosProdutos(string diretorioImagensPorEmpresa)
        {
            if (!Directory.Exists(diretorioImagensPorEmpresa))
            {
                // CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(diretorioImagensPorEmpresa);
            }
        }

        public virtual async Task<ResultadoSincronizacao> VerificarBloqueio()
        {
            // Fully qualified because the name GerarIdentificacaoMobile would otherwise resolve to
            // this class's own instance method.
            var req = RequisicaoFlurl.Criar(Core.Infraestrutura.Requisicoes.GerarIdentificacaoMobile.Executar(await ObterUrlDaApi.ExecutarAsync("verificar-bloqueio/")));
            var usuario = ColaboradorMulticonta.BuscarColaboradorEmUso();
            // The block check uses the administrator flag of the collaborator currently in use.
            return await VerificarBloqueioPorFaltaDePagamentoUsecaseFactory.Make(req, usuario.Administrador).Executar();
        }

        protected void InformarProgresso(ProgressoSincronizacaoEventArgs e)
        {
            // The null-conditional invoke makes reporting a no-op when nothing has subscribed.
            ProgressoSincronizacao?.Invoke(e);
        }

        protected void InformarProgresso(EtapasSincronizacao etapa, double progresso)
        {
            ProgressoSincronizacao?.Invoke(new ProgressoSincronizacaoEventArgs(etapa, progresso));
        }

        protected void InformarProgresso(ModelSincronizacao model, double progressoInicial, double progressoFinal,
                                            int processados, int qtdeTotalRegistros, EtapasSincronizacao etapa,
                                                TimeSpan estimativa)
        {
            // Interpolates linearly between progressoInicial and progressoFinal by the share
            // processed, and the +1 keeps the denominator nonzero when there are no records. For
            // example, going from 20 to 50 with 9 of 9 processed gives 30 * 9 / 10 = 27, so 47.
            // The clamp below only takes effect when processados exceeds qtdeTotalRegistros + 1.
            var transformacao = ((progressoFinal - progressoInicial) * processados) / ((double)qtdeTotalRegistros + 1);
            var progressoAtual = progressoInicial + transformacao;

            progressoAtual = progressoAtual < progressoFinal ? progressoAtual : progressoFinal;

            // TimeSpan.MinValue means there is no estimate. In that case the short constructor is
            // used, which leaves the description empty and drops the model name.
            var progressoSincronizacaoArgs = estimativa != TimeSpan.MinValue
                ? new ProgressoSincronizacaoEventArgs(model.Nome, estimativa, etapa, progressoAtual)
                : new ProgressoSincronizacaoEventArgs(etapa, progressoAtual);

            InformarProgresso(progressoSincronizacaoArgs);
        }

    }
}
