/*
 * Runs a full synchronization for the logged-in company: it checks connectivity, credentials and
 * account blocking, uploads local records through SincronizadorEnvio, then downloads changes
 * through NovoSincronizadorDownload and records the outcome on the collaborator's multi-account
 * record. Both helpers are built in the constructor and share the gateway that the base class
 * holds, and progress is raised through the base class's static event. In SincronizarModels each
 * check returns its failure result at once, so the download only runs after every earlier step
 * succeeds. The other public methods forward single operations to the upload helper, and Dispose
 * releases the downloader.
 */
using Core.Administrativo.BloqueioDaConta;
using Core.Administrativo.CriarConta;
using Core.Colaboradores;
using Core.Estoque;
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Sincronizacao
{
    public class Sincronizador : SincronizadorBase, IDisposable
    {
        public static string EventoSincronizacaoConcluida = "EventoSincronizacaoConcluida";

        private readonly NovoSincronizadorDownload _novoSincronizadorDownload;

        const String ChaveModoSandbox = "ModoSandbox";
        private readonly SincronizadorEnvio _sincronizadorEnvio;

        /// <summary>
        /// Reads the sandbox flag from the device context. Any exception is logged and treated as
        /// not being in sandbox, so callers always get a value.
        /// </summary>
        public static Boolean EstaEmModoSandbox()
        {
            try
            {
                return ApplicationEnvironment.DeviceContext.EstaEmModoSandbox(ChaveModoSandbox);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }

            return false;
        }

        public static async Task<Boolean> EstaEmModoSandboxAsync()
        {
            // Wraps the synchronous check in AppTask.Run and awaits it, keeping the same
            // false-on-error behavior.
            return await AppTask.Run(EstaEmModoSandbox);
        }


        public static void HabilitarModoSandbox(Boolean habilitar)
        {
            ApplicationEnvironment.DeviceContext.HabilitarModoSandbox(ChaveModoSandbox, habilitar);
        }

        /// <summary>
        /// Takes the credentials from the current session, so a company must be logged in before
        /// this overload is used.
        /// </summary>
        public Sincronizador(Action<Exception> exceptionHandler)
            : this(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado, exceptionHandler)
        {
        }

        /// <summary>
        /// Defaults the exception handler to DevLogGateway.LogarErro.
        /// </summary>
        public Sincronizador(string authBasic)
            : this(authBasic, DevLogGateway.LogarErro)
        {
        }

        public Sincronizador(string authBasic, Action<Exception> exceptionHandler)
            : base(new SincronizadorGateway(), authBasic, exceptionHandler)
        {
            // The base constructor has already assigned SincronizadorGateway at this point, so the
            // upload helper and the downloader share that same gateway instance.
            this._sincronizadorEnvio = new SincronizadorEnvio(this.SincronizadorGateway, authBasic, exceptionHandler);
            _novoSincronizadorDownload = CriarNovoSincronizadorDownload(authBasic);
        }

        public NovoSincronizadorDownload NovoSincronizadorDownload
        {
            get
            {
                return _novoSincronizadorDownload;
            }
        }

        private NovoSincronizadorDownload CriarNovoSincronizadorDownload(String authBasic)
        {
            var ret = new NovoSincronizadorDownload(SincronizadorGateway,
                                                                             authBasic);

            // Progress<T> posts each report to the synchronization context captured here, or to
            // the thread pool if there is none. Each integer from the downloader becomes a
            // BuscandoAlteracoesServidor status, with TimeSpan.MinValue as the no-estimate value,
            // and is raised through the static ProgressoSincronizacao event.
            var iProgresso = new Progress<Int32>(progresso =>
            {
                var statusProgresso = new StatusProgressoSincronizacao(100d, progresso,
                                                                        EtapasSincronizacao.BuscandoAlteracoesServidor,
                                                                        estimativaTempo: TimeSpan.MinValue);

                InformarProgresso(new ProgressoSincronizacaoEventArgs(statusProgresso));
            });

            ret.Progress = iProgresso;
            return ret;
        }

        /// <summary>
        /// Realiza download de alterações dos models. Envia os registros do dispositivo para o servidor.
        /// </summary>
        public async Task<ResultadoSincronizacao> SincronizarModels()
        {
            DevLogGateway.LogarConsole("Iniciou Sincronização");
            InformarProgresso(EtapasSincronizacao.Iniciando, 0);

            // Stops before any other request if the server is unreachable, returning ErroConexao
            // with the Internet message.
            if (!await PossuiConexaoComOServidor.Executar())
            {
                return new ResultadoSincronizacao
                {
                    Status = StatusSincronizacao.ErroConexao,
                    Mensagem = MensagemErroConexaoComInternet
                };
            }

            // Only the status and message of the credential check are copied into the returned
            // result.
            var resultado = await _sincronizadorEnvio.ValidarEmailSenha();
            if (resultado.Status != StatusSincronizacao.Sucesso)
            {
                return new ResultadoSincronizacao
                {
                    Status = resultado.Status,
                    Mensagem = resultado.Mensagem
                };
            }

            var resultadoVerificarBloqueio = await VerificarBloqueio();
            if (resultadoVerificarBloqueio.Status != StatusSincronizacao.Sucesso)
            {
                return resultadoVerificarBloqueio;
            }

            // Local records are uploaded before anything is downloaded; if the upload fails, that
            // result is returned and the download never starts.
            var resultadoEnvios = await AppTask.Run(() => _sincronizadorEnvio.EnviarModels());
            if (resultadoEnvios.Status != StatusSincronizacao.Sucesso)
            {
                return resultadoEnvios;
            }

            // The collaborator's multi-account record is loaded once here and used by both the
            // failure path and the success path below.
            var empresaMulticonta = ColaboradorMulticonta.BuscarPorID(Sessao.sessao.ColaboradorId);

            InformarProgresso(EtapasSincronizacao.BuscandoAlteracoesServidor, 0);

            if (!await _novoSincronizadorDownload.BuscarModels())
            {
                // A failed download sets ForcarSincronizar on the record and saves it, so the need
                // for another sync is kept.
                empresaMulticonta.ForcarSincronizar = true;
                empresaMulticonta.Salvar();

                return new ResultadoSincronizacao
                {
                    Status = StatusSincronizacao.ErroBuscaRegistros,
                    Mensagem = MensagemNaoFoiPossivelBuscarOsDados
                };
            }

            // On the success path, the server-side sync data is updated and the last-sync time is
            // saved before synced stock movements are deleted. If an earlier step fails or throws,
            // those movements stay.
            SincronizadorGateway.AtualizarDadosSincronizacaoEmpresa(Sessao.sessao.EmpresaLogada.ID,
                                                                        Sessao.sessao.ColaboradorId);
            empresaMulticonta.UltimaSincronizacao = DateTime.Now;
            empresaMulticonta.Salvar();

            MovimentacaoEstoqueGatewaySQLiteFactory
                .Make()
                .ExcluirMovimentacoesSincronizadas();

            InformarProgresso(EtapasSincronizacao.Finalizado, 0);

            DevLogGateway.LogarConsole("Finalizou Sincronização");
            // The session is reset and started again after the refreshed data has been saved.
            Sessao.sessao.ReiniciarSessao();
            Sessao.sessao.IniciarSessao();

            return new ResultadoSincronizacao
            {
                Status = StatusSincronizacao.Sucesso,
                Mensagem = MensagemDadosAtualizadoComSucesso
            };
        }


        public async Task<ResultadoSincronizacao> EnviarPedidoOnline(Pedido pedido)
        {
            DevLogGateway.LogarConsole("Enviou Pedido Para Online", pedido.DicionarioParaLog());

            return await _sincronizadorEnvio.EnviarPedidoOnline(pedido);
        }

        public async Task<ResultadoSincronizacao> EnviarPedidoEmail(Pedido pedido, List<String> emails,
                                                                     String assunto, String mensagem, String assinatura)
        {
            DevLogGateway.LogarConsole("Enviou Pedido Por Email");

            return await _sincronizadorEnvio.EnviarPedidoEmail(pedido, emails, assunto, mensagem, assinatura);
        }

        public async Task<ResultadoCadastroConta> CadastrarContaResumido(DadosCadastro dadosCadastro)
        {
            return await _sincronizadorEnvio.CadastrarContaResumido(dadosCadastro);
        }

        public async Task<ResultadoSincronizacao> SincronizarMultiContas()
        {
            DevLogGateway.LogarConsole("Sincronizou Multicontas");

            return await _sincronizadorEnvio.SincronizarMulticontas();
        }

        public void Dispose()
        {
            // Disposes the downloader created in the constructor.
            _novoSincronizadorDownload.Dispose();
        }
    }
}
