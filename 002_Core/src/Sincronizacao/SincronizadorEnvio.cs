/*
 * Pushes locally changed records to a server API and runs the related online operations: checking
 * credentials against the multi-account collaborator list, sending orders, asking the server to
 * e-mail an order, and creating a trial account. SincronizarMulticontas fetches the collaborators
 * for the stored credentials, reconciles them with the local copies and then compares them with
 * the current session to decide between success, login error and lost access. EnviarModels walks
 * the model types marked for sending and calls the generic EnviarModel through reflection, which
 * POSTs offline-created records and PUTs offline-edited ones through ExecutarMetodoServidor. The
 * order and e-mail flows validate the credentials and sync the multi-account data before they send
 * anything. Progress goes out through InformarProgresso, and errors go to the exception handler
 * given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Core.Administrativo.CriarConta;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.MensagensDeApi;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Sincronizacao.UseCase;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Sincronizacao
{
    public class SincronizadorEnvio : SincronizadorBase
    {
        /// <summary>
        /// The handler may be null, because every call site invokes it with the null-conditional
        /// operator.
        /// </summary>
        public SincronizadorEnvio(ISincronizadorGateway sincronizacadorGateway, string authBasic, Action<Exception> exceptionHandler)
            : base(sincronizacadorGateway, authBasic, exceptionHandler)
        { }

        /// <summary>
        /// Without an explicit handler, errors are logged through DevLogGateway.LogarErro.
        /// </summary>
        public SincronizadorEnvio(ISincronizadorGateway sincronizacadorGateway, string authBasic)
            : this(sincronizacadorGateway, authBasic, DevLogGateway.LogarErro)
        { }

        public async Task<ResultadoSincronizacao> ValidarEmailSenha()
        {
            // Credentials count as valid when the server returns at least one collaborator for
            // them; an empty list becomes ErroLogin in ValidarSessaoLogadaMultiConta.
            return await SincronizarMulticontas(3, verificarConexaoServidor: true);
        }

        /// <summary>
        /// tentativasRestantes counts total attempts. With the default 3, an unrecognized failure
        /// drops it to 2 and recurses, and the third failure reaches 0 and returns ErroConexao.
        /// Results recognized by ObterErroDaApiUseCase are returned at once, with no retry.
        /// </summary>
        public virtual async Task<ResultadoSincronizacao> SincronizarMulticontas(int tentativasRestantes = 3, bool verificarConexaoServidor = true)
        {
            // The loop fills this list. It is also returned as EmpresasValidas on the error paths,
            // where it is still empty or only partly filled.
            var listaColaboradoresServidor = new List<ColaboradorMulticonta>();
            if (verificarConexaoServidor)
            {
                // Callers that have just checked connectivity pass false to skip this step, as
                // EnviarPedidoEmail does.
                var possuiConexao = await PossuiConexaoComOServidor.Executar();
                if (!possuiConexao)
                    return new ResultadoValidarEmailSenha { Status = StatusSincronizacao.ErroConexao, Mensagem = MensagemErroConexaoComInternet, EmpresasValidas = listaColaboradoresServidor };
            }

            try
            {
                var urlApi = await ObterUrlDaApi.ExecutarAsync("colaboradores_multicontas/");
                var urlColaboradoresMulticontas = Core.Infraestrutura.Requisicoes.GerarIdentificacaoMobile.Executar(urlApi);
                var requisicao = CriarRequisicaoServidor(urlColaboradoresMulticontas);
                // The collaborator lookup gets a 20-second timeout, unlike the 9-minute timeout
                // used for record uploads.
                var requisicaoComTimeout = requisicao.ComTimeout(TimeSpan.FromSeconds(20));
                var colaboradoresDoServidor = await requisicaoComTimeout.GetJson<List<ColaboradorMulticonta>>();
                // The local collaborators are loaded once, and the same list instance goes to
                // every update call and then to the deletion step.
                var todosColaboradoresDoCelular = ColaboradorMulticonta.BuscarTodos();
                foreach (var colaborador in colaboradoresDoServidor)
                {
                    var colaboradorAtualizado = SincronizadorGateway.AtualizarExcluirColaboradoresMultiConta(colaborador, AuthBasic, todosColaboradoresDoCelular);
                    listaColaboradoresServidor.Add(colaboradorAtualizado);
                }
                // Local collaborators are deleted only when the server returned at least one. An
                // empty reply leaves local data untouched and is reported as a login error.
                if (listaColaboradoresServidor.Count > 0)
                {
                    SincronizadorGateway.ExcluirColaboradoresQueNaoVieramDoServidor(todosColaboradoresDoCelular);
                }
            }
            catch (Exception e)
            {
                var excecao = await ObterErroDaApiUseCase.Executar(e);
                if (excecao != null)
                {
                    _exceptionHandler?.Invoke(e);
                    return excecao;
                }

                tentativasRestantes--;
                if (tentativasRestantes == 0)
                {
                    _exceptionHandler?.Invoke(e);
                    return new ResultadoValidarEmailSenha { Status = StatusSincronizacao.ErroConexao, Mensagem = MensagemErroImprevisto, EmpresasValidas = listaColaboradoresServidor };
                }
                // This retry does not pass verificarConexaoServidor, so it takes the default true
                // and checks connectivity again, even if the first call passed false.
                return await SincronizarMulticontas(tentativasRestantes);
            }

            // Reached only when the request and the reconciliation finished without an exception.
            return ValidarSessaoLogadaMultiConta(listaColaboradoresServidor);
        }

        /// <summary>
        /// Decides the final status. An empty list gives ErroLogin. If the session's company or
        /// collaborator ID is positive and absent from the server list, the result is PerdeuAcesso;
        /// for example, logged company 5 against server companies 3 and 7. IDs of 0 or less mean
        /// nobody is logged in, so that check is skipped.
        /// </summary>
        private ResultadoValidarEmailSenha ValidarSessaoLogadaMultiConta(List<ColaboradorMulticonta> listaColaboradoresServidor)
        {
            var retorno = new ResultadoValidarEmailSenha { Status = StatusSincronizacao.Sucesso, EmpresasValidas = listaColaboradoresServidor };

            if (listaColaboradoresServidor.Count == 0)
            {
                retorno.Status = StatusSincronizacao.ErroLogin;
                retorno.Mensagem = MensagemEmailOuSenhaIncorretos;
                retorno.EmpresasValidas = listaColaboradoresServidor;
                return retorno;
            }

            // These are deferred queries, evaluated by the Contains calls below.
            var idEmpresas = listaColaboradoresServidor.Select(col => col.EmpresaID);
            var idColaboradores = listaColaboradoresServidor.Select(col => col.ID);
            var empresaPerdeuAcesso = (Sessao.sessao.EmpresaLogada.ID > 0 && !idEmpresas.Contains(Sessao.sessao.EmpresaLogada.ID));
            var colaboradorPerdeuAcesso = (Sessao.sessao.ColaboradorId > 0 && !idColaboradores.Contains(Sessao.sessao.ColaboradorId));

            if (empresaPerdeuAcesso || colaboradorPerdeuAcesso)
            {
                retorno.Status = StatusSincronizacao.PerdeuAcesso;
                retorno.EmpresasValidas = listaColaboradoresServidor;
                return retorno;
            }
            return retorno;
        }

        /// <summary>
        /// Sends the models in list order and returns the first non-success result, so later models
        /// are not sent. A null list means every registered model with EnviarAlteracoes set.
        /// </summary>
        public virtual ResultadoSincronizacao EnviarModels(List<ModelSincronizacao> modelsEnviar = null)
        {
            if (modelsEnviar == null)
                modelsEnviar = ModelsSincronizacao.Models.Where(m => m.EnviarAlteracoes).ToList();

            double progressoInicial = 0;
            double progressoFinal;
            foreach (var model in modelsEnviar)
            {
                // Each model gets its own slice of the overall progress, from progressoInicial up
                // by the share that CalcularProgressoRelativo computes, and the next model starts
                // where this one ended.
                progressoFinal = progressoInicial;
                progressoFinal += CalcularProgressoRelativo(modelsEnviar, model);

                var tipoCadastrado = model.Classe;
                // EnviarModel<T> needs T at compile time, but the type is only known from
                // model.Classe, so it is closed and invoked by reflection. DeclaredOnly and
                // NonPublic are required because the method is private and declared here. Classe
                // must meet the class, IModel and new() constraints, or MakeGenericMethod throws.
                // Exceptions thrown inside arrive wrapped in TargetInvocationException.
                var resultado = (ResultadoSincronizacao)typeof(SincronizadorEnvio)
                                                      .GetMethod(nameof(SincronizadorEnvio.EnviarModel), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                                      .MakeGenericMethod(tipoCadastrado)
                                                      .Invoke(this, new object[] { model, progressoInicial, progressoFinal });

                if (resultado.Status != StatusSincronizacao.Sucesso)
                {
                    return resultado;
                }
                progressoInicial = progressoFinal;
            }
            GC.Collect(GC.MaxGeneration);
            return new ResultadoSincronizacao { Status = StatusSincronizacao.Sucesso, Mensagem = string.Empty };
        }

        /// <summary>
        /// Sends one model type: first the records created offline, then the ones edited offline. A
        /// record that fails to send adds 0 to registrosEnviados and the loop moves on. Progress
        /// starts at the slice's beginning and ends at its end.
        /// </summary>
        private ResultadoSincronizacao EnviarModel<T>(ModelSincronizacao model, double progressoInicial, double progressoFinal) where T : class, IModel, new()
        {
            InformarProgresso(EtapasSincronizacao.EnviandoAlteracoesLocais, progressoInicial);
            var registrosEnviados = 0;

            // Both sets are read before any request is made, so a created record's update after
            // its POST does not pull it into the edited set during this pass.
            var cadastradosOffline = SincronizadorGateway.BuscarCadastradosOffline<T>();
            var alteradosOffline = SincronizadorGateway.BuscarAlteradosOffline<T>();

            var totalRegistrosParaEnviar = cadastradosOffline.Count + alteradosOffline.Count;
            // With nothing to send, neither the URL lookup nor any request is made.
            if (totalRegistrosParaEnviar == 0)
            {
                return new ResultadoSincronizacao { Status = StatusSincronizacao.Sucesso, Mensagem = string.Empty };
            }

            // One base URL serves both loops: new records are POSTed to it, and edited ones are
            // PUT to it with their ID appended.
            var urlEnvioCadastradosOffline = ObterUrlDaApi.Executar(model.Url);
            foreach (var cadastrado in cadastradosOffline)
            {
                DevLogGateway.LogarConsole("Enviando Cadastrados Offline", new Dictionary<string, string> { ["Model"] = model.Classe.FullName });

                // Offline orders go through the EnviarPedidos use case instead of the generic
                // POST.
                if (model.Classe == typeof(Pedido))
                {
                    registrosEnviados += EnviarPedidoCancelado(cadastrado);
                }
                else
                {
                    registrosEnviados += EnviarModelParaServidor(cadastrado, urlEnvioCadastradosOffline, "POST", true);
                }
                // Progress is driven by registrosEnviados, which counts only successful sends, so
                // failed records leave the reported progress short of the slice's end until the
                // final report.
                InformarProgresso(model, progressoInicial, progressoFinal, registrosEnviados, totalRegistrosParaEnviar, EtapasSincronizacao.EnviandoAlteracoesLocais, TimeSpan.MinValue);
            }

            foreach (var alterado in alteradosOffline)
            {
                DevLogGateway.LogarConsole("Enviando Alterados Offline", new Dictionary<string, string> { ["Model"] = model.Classe.FullName });

                // For example, a base URL ending in "x/" and record ID 42 give a PUT to "x/42/".
                var urlEnvioAlterados = $"{urlEnvioCadastradosOffline}{alterado.ID}/";
                registrosEnviados += EnviarModelParaServidor(alterado, urlEnvioAlterados, "PUT");
                InformarProgresso(model, progressoInicial, progressoFinal, registrosEnviados, totalRegistrosParaEnviar, EtapasSincronizacao.EnviandoAlteracoesLocais, TimeSpan.MinValue);
            }

            InformarProgresso(EtapasSincronizacao.EnviandoAlteracoesLocais, progressoFinal);
            return new ResultadoSincronizacao { Status = StatusSincronizacao.Sucesso, Mensagem = string.Empty };
        }

        /// <summary>
        /// Returns the count to add: 1 when the use case reports Sucesso, otherwise 0, including
        /// for a record that is not a Pedido.
        /// </summary>
        private static int EnviarPedidoCancelado<T>(T registro) where T : class, IModel, new()
        {
            if (!(registro is Pedido pedido))
            {
                return 0;
            }

            var enviarPedidos = EnviarPedidos.Make();
            var resultado = enviarPedidos.EnviarPedido(pedido.ID);
            return resultado.Status == StatusSincronizacao.Sucesso ? 1 : 0;
        }

        /// <summary>
        /// Returns 1 when the server accepted the record and the local copy was updated, otherwise
        /// 0. atualizarCadastradoOffline is true only for the POST of offline-created records. It
        /// shapes the JSON and is passed to the control-field update.
        /// </summary>
        private int EnviarModelParaServidor<T>(T registro, string url, string metodo, bool atualizarCadastradoOffline = false) where T : class, IModel, new()
        {
            // Nested models are loaded first so that the JSON generator can include them.
            registro.CarregarModelsAninhados();
            var registroJson = GeradorDeJsonParaModelsDaSincronizacao.GerarJsonEntidades(registro, atualizarCadastradoOffline);
            var resultado = ExecutarMetodoServidor(url, registroJson, metodo);

            if (resultado.Status == StatusSincronizacao.Sucesso)
            {
                // The server's reply is used to update the record's references, and the instance
                // returned replaces the local variable before its control fields are updated.
                registro = SincronizadorGateway.AtualizarReferencias<T>(resultado.JsonRetorno, false, registro, resultado.JsonRetorno);
                SincronizadorGateway.AtualizarCamposDeControleAposEnvioParaOOnline(registro, atualizarCadastradoOffline);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sends JSON synchronously by blocking on the async call, and returns Sucesso with the
        /// parsed reply or an error result from TratarExcessaoExecutarMetodoServidor.
        /// tentativasRestantes is used only by that handler for retries.
        /// </summary>
        public virtual ResultadoEnvioRegistro ExecutarMetodoServidor(string url, string dados, string metodo = "POST", int tentativasRestantes = 3)
        {
            var urlEnvioDados = Core.Infraestrutura.Requisicoes.GerarIdentificacaoMobile.Executar(url);
            string conteudoDaResposta = string.Empty;
            // Stays null if no response arrives. The handler receives GetValueOrDefault, which is
            // status 0.
            HttpStatusCode? statusCode = null;
            // Declared outside the try so that the catch can attach the request's details to the
            // exception.
            IFlurlRequest requisicao = null;

            try
            {
                // Each request carries the Basic credentials and a header holding the logged
                // company's ID.
                var cabecalhos = new Dictionary<string, string> {
                    { "Authorization", "Basic " + AuthBasic },
                    { "TORBETEC-EMPRESA", Sessao.sessao.EmpresaLogada.ID.ToString()}
                };
                var conteudoDaRequisicao = new StringContent(dados, Encoding.UTF8, "application/json");

                // AllowAnyHttpStatus stops Flurl from throwing on error statuses, so the body and
                // status can be captured before EnsureSuccessStatusCode throws.
                requisicao = urlEnvioDados.WithHeaders(cabecalhos)
                                          .WithTimeout(TimeSpan.FromMinutes(9))
                                          .AllowAnyHttpStatus();

                var respostaDaRequisicao = requisicao.SendAsync(new HttpMethod(metodo), conteudoDaRequisicao).GetAwaiter().GetResult();
                // The body is read before the success check so that a 422 reply on the order URL
                // can be inspected in the handler.
                conteudoDaResposta = respostaDaRequisicao.ResponseMessage?.Content?.ReadAsStringAsync()?.Result;
                statusCode = respostaDaRequisicao.ResponseMessage?.StatusCode;
                respostaDaRequisicao.ResponseMessage?.EnsureSuccessStatusCode();

                // JObject.Parse throws JsonReaderException when the body is not a JSON object, and
                // that type is in the retryable list.
                var conteudoRespostaJObj = JObject.Parse(conteudoDaResposta);
                if (conteudoRespostaJObj == null)
                {
                    throw new JsonReaderException(MensagemErroParseJson);
                }

                return new ResultadoEnvioRegistro { Status = StatusSincronizacao.Sucesso, Mensagem = string.Empty, JsonRetorno = conteudoRespostaJObj };
            }
            catch (Exception e)
            {
                // The request, the payload and the received body are attached to the exception
                // before it is handed on.
                RequisicaoFlurl.AdicionaDadosDaRequisicaoNaExcecao(e, requisicao);
                RequisicaoFlurl.AdicionarDadosDaRespostaNaExcecao(e, new Dictionary<string, string>
                {
                    { "DadosEnviados", dados },
                    { "DadosRecebidos", conteudoDaResposta }
                });
                TratarExcecaoDoFlurl.Executar(e);
                return TratarExcessaoExecutarMetodoServidor(url, dados, metodo, tentativasRestantes, e, urlEnvioDados, statusCode.GetValueOrDefault(), conteudoDaResposta);
            }
        }

        /// <summary>
        /// The retryable list is matched on the exact runtime type, so subclasses that are not
        /// listed fall through to the plain error result. For an order URL, a stock-blocking reply
        /// is checked first and takes precedence over retrying.
        /// </summary>
        private ResultadoEnvioRegistro TratarExcessaoExecutarMetodoServidor(string url, string dados, string metodo, int tentativasRestantes, Exception e, string urlEnvioDados, HttpStatusCode statusCode, string conteudoDaResposta)
        {
            var errosDeConexao = new Type[] {
                typeof(WebException), typeof(HttpRequestException), typeof(JsonReaderException),
                typeof(JsonSerializationException), typeof(JsonWriterException), typeof(FlurlHttpException),
                typeof(FlurlHttpTimeoutException)
            };

            if (errosDeConexao.Contains(e.GetType()))
            {
                var resultado = TentaProcessarRespostaDeBloqueioPorEstoque(statusCode, conteudoDaResposta, urlEnvioDados.Contains("/pedidos/"));
                if (resultado != null)
                {
                    return resultado;
                }

                tentativasRestantes--;
                // Retrying stops when the numeric status compares below the base-class constant or
                // no attempts remain. With the default 3, at most three requests are made.
                if ((int)statusCode < TempoEmQueConexaoFicaraAbertaParaSerReutilizada || tentativasRestantes == 0)
                {
                    var statusErroMensagem = ObterStatusEMensagemDeErroPelaExcecao(e);
                    return new ResultadoEnvioRegistro { Status = statusErroMensagem.Status, Mensagem = statusErroMensagem.Mensagem, JsonRetorno = new JObject() };
                }
                // The original url is passed, so GerarIdentificacaoMobile is applied again on each
                // attempt.
                return ExecutarMetodoServidor(url, dados, metodo, tentativasRestantes);
            }
            var erroStatusMensagem = ObterStatusEMensagemDeErroPelaExcecao(e);
            return new ResultadoEnvioRegistro { Status = erroStatusMensagem.Status, Mensagem = erroStatusMensagem.Mensagem, JsonRetorno = new JObject() };
        }

        /// <summary>
        /// Only WebException maps to a connection error. Every other exception,
        /// HttpRequestException included, maps to ErroEnvioRegistro.
        /// </summary>
        private (StatusSincronizacao Status, string Mensagem) ObterStatusEMensagemDeErroPelaExcecao(Exception excecao)
        {
            if (excecao is WebException)
            {
                return (StatusSincronizacao.ErroConexao, MensagemErroConexaoComInternet);
            }

            return (StatusSincronizacao.ErroEnvioRegistro, MensagemErroEnviarRegistros);
        }

        /// <summary>
        /// Returns null to let normal error handling continue, unless this is an order URL with
        /// status 422 and a non-empty body, which ObterErroDoSincronizadorEnvioUseCase turns into a
        /// result. A failure in that conversion is reported and also gives null.
        /// </summary>
        private ResultadoEnvioRegistro TentaProcessarRespostaDeBloqueioPorEstoque(HttpStatusCode statusCode, string conteudoDaResposta, bool isUrlPedidos)
        {
            try
            {
                if (!isUrlPedidos)
                    return null;

                if ((int)statusCode != 422)
                    return null;

                if (string.IsNullOrEmpty(conteudoDaResposta))
                    return null;

                return ObterErroDoSincronizadorEnvioUseCase.Executar(conteudoDaResposta);
            }
            catch (Exception e)
            {
                _exceptionHandler?.Invoke(e);
                return null;
            }
        }

        /// <summary>
        /// Steps run in order: credential check, order item check, server and account-block checks,
        /// multi-account sync, sending pending local changes on a background task, and finally the
        /// order itself. Only FalhaAoEnviarPedidoException is turned into a result; other
        /// exceptions propagate.
        /// </summary>
        public async Task<ResultadoSincronizacao> EnviarPedidoOnline(Pedido pedido)
        {
            try
            {
                InformarProgresso(EtapasSincronizacao.Iniciando, 0);
                var resultado = await ValidarEmailSenha();
                if (resultado.Status == StatusSincronizacao.Sucesso)
                {
                    // The use case is built with this synchronizer, unlike EnviarPedidoCancelado,
                    // which calls Make without arguments.
                    var uc = EnviarPedidos.Make(this);
                    EnviarPedidos.ValidarPedidoSemItens(pedido);
                    await uc.ValidarConexaoComOServidor();
                    await uc.ValidarBloqueioDaConta();
                    await uc.SincronizarMulticontas();
                    InformarProgresso(EtapasSincronizacao.EnviandoAlteracoesLocais, 0);
                    await AppTask.Run(() => { uc.EnviarModels(); });
                    return uc.EnviarPedido(pedido.ID);
                }
                return new ResultadoSincronizacao { Status = resultado.Status, Mensagem = resultado.Mensagem };

            }
            catch (FalhaAoEnviarPedidoException excecao)
            {
                return new ResultadoSincronizacao(excecao.Status, excecao.Message);
            }
        }

        /// <summary>
        /// An order with OnlineNumero 0 is first sent online through EnviarPedidoOnline, which also
        /// validates the credentials. An order that is already online only needs a connectivity
        /// check and a multi-account sync before the e-mail request.
        /// </summary>
        public async Task<ResultadoSincronizacao> EnviarPedidoEmail(Pedido pedido, List<string> emails, string assunto, string mensagem, string assinatura)
        {
            InformarProgresso(EtapasSincronizacao.Iniciando, 0);

            if (pedido.OnlineNumero == 0)
            {
                var resultado = await EnviarPedidoOnline(pedido);
                if (resultado.Status != StatusSincronizacao.Sucesso) return resultado;
            }
            else
            {
                if (!await PossuiConexaoComOServidor.Executar())
                    return new ResultadoSincronizacao { Status = StatusSincronizacao.ErroConexao, Mensagem = MensagemErroConexaoComInternet };

                // Passes false because connectivity was checked just above.
                var sincronizarMulticonta = await SincronizarMulticontas(3, verificarConexaoServidor: false);
                if (sincronizarMulticonta.Status != StatusSincronizacao.Sucesso)
                    return new ResultadoSincronizacao { Status = sincronizarMulticonta.Status, Mensagem = sincronizarMulticonta.Mensagem };
            }

            InformarProgresso(EtapasSincronizacao.EnviandoAlteracoesLocais, 0);
            return GerarEmailPedidoEEnviar(pedido, emails, assunto, mensagem, assinatura);
        }

        /// <summary>
        /// Asks the server to e-mail the online order. The order is read again because sending it
        /// online just before stores its OnlineID in the database, not in the object passed in. The
        /// reply lists in "emails_nao_enviados" the addresses the server could not send to.
        /// </summary>
        private ResultadoSincronizacao GerarEmailPedidoEEnviar(Pedido pedido, List<string> emails, string assunto, string mensagem, string assinatura)
        {
            var pedidoOnline = Pedido.BuscarPedidoPorID(pedido.ID);
            var emailJson = GeradorDeJsonParaModelsDaSincronizacao.GerarJsonEnvioEmail(emails, assunto, mensagem, assinatura, pedidoOnline.OnlineID);
            var resultado = ExecutarMetodoServidor(ObterUrlDaApi.Executar("enviar_email_pedido/"), emailJson);
            // On failure, the ResultadoEnvioRegistro from the request is returned as it is, with
            // an empty JsonRetorno.
            if (resultado.Status != StatusSincronizacao.Sucesso)
                return resultado;

            InformarProgresso(EtapasSincronizacao.Finalizado, 0);
            return new ResultadoEnvioEmail
            {
                Status = StatusSincronizacao.Sucesso,
                Mensagem = MensagemEmailEnviadoComSucesso,
                EmailsNaoEnviados = resultado.JsonRetorno["emails_nao_enviados"]?.ToObject<List<string>>() ?? new List<string>()
            };
        }

        /// <summary>
        /// Creates the trial account from the sign-up data, with no credentials since none exist
        /// yet. The reply has the same sucesso, email_existente and erros_form_colaborador fields
        /// as the sign-up validation (ValidarCadastroDaConta), plus the new account's empresa_id
        /// and colaborador_id on success.
        /// </summary>
        public async Task<ResultadoCadastroConta> CadastrarContaResumido(DadosCadastro dadosCadastro)
        {
            InformarProgresso(EtapasSincronizacao.Iniciando, 0);
            if (!await PossuiConexaoComOServidor.Executar())
                return new ResultadoCadastroConta(StatusSincronizacao.ErroConexao, MensagemErroConexaoComInternet);

            try
            {
                // This request uses RequisicaoFlurl.Criar directly, so it does not go through
                // ExecutarMetodoServidor's headers or retries.
                var url = Core.Infraestrutura.Requisicoes.GerarIdentificacaoMobile.Executar(await ObterUrlDaApi.ExecutarAsync("cadastrar_conta_resumido/"));
                var resposta = await RequisicaoFlurl.Criar(url)
                    .ComTimeout(TimeSpan.FromSeconds(20))
                    .PostJson(GeradorDeJsonParaModelsDaSincronizacao.GerarJsonDadosDeCadastro(dadosCadastro));

                // The reply is first read as the validation shape to check Sucesso; the success
                // path parses it a second time as ResultadoCadastroConta.
                var retorno = JsonConvert.DeserializeObject<RetornoValidarCadastroDeConta>(resposta);
                if (!retorno.Sucesso)
                {
                    // Only the first message of each field is kept: {"email": ["a", "b"]} becomes
                    // {"email": "a"}. If the reply has no field errors, the dictionary is null.
                    var erros = retorno.ErrosFormColaborador?.ToDictionary(a => a.Key, b => b.Value.First());
                    var status = retorno.EmailExistente ? StatusSincronizacao.EmailExistente : StatusSincronizacao.ErroCadastroConta;
                    return new ResultadoCadastroConta(status, MensagemErroDeCadastro, erros);
                }

                var resultado = JsonConvert.DeserializeObject<ResultadoCadastroConta>(resposta);
                // Status and Mensagem are set here and overwrite any values the JSON may have
                // filled.
                resultado.Status = StatusSincronizacao.Sucesso;
                resultado.Mensagem = MensagemContaCadastradaComSucesso;
                InformarProgresso(EtapasSincronizacao.Finalizado, 0);
                return resultado;
            }
            catch (Exception e)
            {
                // Every exception, parse failures and HTTP errors included, is reported and
                // returned as a connection error.
                _exceptionHandler?.Invoke(e);
                return new ResultadoCadastroConta(StatusSincronizacao.ErroConexao, MensagemErroConexaoComInternet);
            }
        }
    }
}
