/*
 * Drives one sync run for the sync screen and passes its outcome to the child view models it owns
 * and to its own events. A run starts through NotificarIniciarSincronizacaoAsync. That method
 * either syncs the logged-in company with its stored credentials or, in login-and-sync mode, first
 * switches the active multi-account collaborator and afterwards restores or resets session state.
 * Each run builds a new Sincronizador, wires the entity and progress view models to it, and maps
 * its result to success, error or login-redirect notifications. A shared cancellation token source
 * lets a new run or a cancel request stop the previous one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Colaboradores;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Metricas.Interfaces;

namespace Core.Sincronizacao.UI
{
    public class SincronizacaoViewModel
    {
        private readonly IMetricas _metricas;
        private readonly ModoDeVisualizacaoViewModel _visualizacao;

        /// <summary>
        /// Replaced on each start. Cancelling it aborts the three-second wait after a successful
        /// sync.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Created on the first metrics event and reused afterwards.
        /// </summary>
        private ColaboradorGatewaySQLite _colaboradorGatewaySqlite;

        private bool _fechar;

        public event EventHandler AoIniciarSincronizacao;
        public event EventHandler AoFinalizarSincronizacaoComSucesso;
        public event EventHandler AoFinalizarSincronizacaoComErro;
        public event EventHandler AoFinalizarSincronizacao;
        public event EventHandler<SincronizacaoFinalizadaEventArgs> AoFinalizarSincronizacaoComResultado;

        public event Action<bool> FecharAtualizado;
        public event EventHandler AoReiniciarAplicativo;

        public bool Fechar
        {
            get => _fechar;
            set
            {
                _fechar = value;
                FecharAtualizado?.Invoke(_fechar);
            }
        }
        
        public SincronizacaoProgressoGeralViewModel SincronizacaoProgressoGeralViewModel { get; } = new SincronizacaoProgressoGeralViewModel();
        public EntidadesViewModel EntidadesViewModel { get; } = new EntidadesViewModel();
        public TentarNovamenteViewModel TentarNovamenteViewModel { get; } = new TentarNovamenteViewModel();
        public CancelarViewModel CancelarViewModel { get; } = new CancelarViewModel();

        /// <summary>
        /// The header and the details button share the visualization mode, and toggling details
        /// shows or hides the entity list.
        /// </summary>
        public SincronizacaoViewModel(ModoDeVisualizacaoViewModel visualizacao, IMetricas metricas)
        {
            _metricas = metricas;
            _visualizacao = visualizacao;
            CabecalhoViewModel = new CabecalhoViewModel(visualizacao);
            BotaoDetalhesViewModel = new BotaoDetalhesViewModel(visualizacao);
            
            BotaoDetalhesViewModel.MostrouDetalhesAtualizado += (mostrarDetalhes) =>
            {
                EntidadesViewModel.AtribuirVisibilidade(mostrarDetalhes);
            };
        }


        public ModoDeVisualizacaoViewModel Visualizacao => _visualizacao;
        public CabecalhoViewModel CabecalhoViewModel { get; }
        public BotaoDetalhesViewModel BotaoDetalhesViewModel { get; }

        /// <summary>
        /// Cancels any run still in progress before creating the token for this one, so only the
        /// latest run can still be cancelled from here.
        /// </summary>
        public async Task NotificarIniciarSincronizacaoAsync()
        {
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();

            // Login-and-sync mode uses the collaborator stored in the mode; otherwise the
            // logged-in company's encoded credentials are used.
            if (_visualizacao.LogarESincronizar)
            {
                await ExecutarLogarEIniciarSincronizacaoAsync(_visualizacao.ColaboradorMulticonta, _tokenSource.Token);
            } else {
                var authBasic = Sessao.sessao.EmpresaLogada.EmailSenhaCodificado;
                await ExecutarSincronizacaoAsync(authBasic, _tokenSource.Token);
            }
        }

        public async Task NotificarTentarNovamenteAsync()
        {
            await NotificarIniciarSincronizacaoAsync();
        }

        /// <summary>
        /// The token is passed only to the three-second wait after success, so cancelling does not
        /// stop a download already running. Closing is requested here directly.
        /// </summary>
        public async Task NotificarCancelarAsync()
        {
            _tokenSource?.Cancel();
            InvocarFechar();
        }

        /// <summary>
        /// Remembers who was in use, logs every collaborator out, and starts a session for the
        /// target with a fresh database instance. When ForcarSincronizar is set, a failed sync
        /// restores the previous collaborator, or leaves nobody in use if there was none. A blocked
        /// collaborator also logs everyone out and restarts the session. When ForcarSincronizar is
        /// not set, success is reported and the app restarted without syncing.
        /// </summary>
        private async Task ExecutarLogarEIniciarSincronizacaoAsync(ColaboradorMulticonta colaboradorMulticonta, CancellationToken token)
        {
            var colaboradorLogadoAntesDaSincronizacao = ColaboradorMulticonta.BuscarColaboradorEmUso();
            
            FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(colaboradorMulticonta);

            if (colaboradorMulticonta.ForcarSincronizar)
            {
                var (sincronizou, status) = await ExecutarSincronizacaoForcandoSincronizacaoAsync(colaboradorMulticonta, token);
                
                if (!sincronizou) {
                    FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(colaboradorLogadoAntesDaSincronizacao);
                }

                if (status == StatusSincronizacao.ColaboradorBloqueado) {
                    FazerLogoutDeTodosOsColaboradoresMulticonta();
                    Sessao.sessao.ReiniciarSessao();
                }
                
                return;
            }

            ExecutarSincronizacaoSemForcarSincronizacao();
        }

        /// <summary>
        /// All in-use flags are cleared and saved before the new session starts, and the database
        /// instance is reset last, after the session change.
        /// </summary>
        private void FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(ColaboradorMulticonta colaboradorMulticonta)
        {
            FazerLogoutDeTodosOsColaboradoresMulticonta();

            if (colaboradorMulticonta != null)
            {
                Sessao.sessao.IniciarSessaoPrimeiroLogin(colaboradorMulticonta);
            }

            MobileBD.ReiniciarInstancia();
        }

        /// <summary>
        /// The collaborator's flags are saved before the outcome is checked. Only on success is the
        /// database migrated and the app restarted.
        /// </summary>
        private async Task<(bool SincronizouComSucesso, StatusSincronizacao StatusDaSincronizacao)> ExecutarSincronizacaoForcandoSincronizacaoAsync(ColaboradorMulticonta colaboradorMulticonta, CancellationToken token)
        {
            var (sincronizouComSucesso, statusDaSincronizacao) = await ExecutarSincronizacaoAsync(colaboradorMulticonta.EmailSenhaCodificado, token);

            AlterarEstadoDoColaboradorMulticontaAposSincronizacao(colaboradorMulticonta, sincronizouComSucesso);

            if (!sincronizouComSucesso)
            {
                return (false, statusDaSincronizacao);
            }
            
            AtivarEmpresaMulticonta();

            return (true, statusDaSincronizacao);
        }

        /// <summary>
        /// No download happens here; the screen is marked successful and the app is told to
        /// restart.
        /// </summary>
        private void ExecutarSincronizacaoSemForcarSincronizacao()
        {
            InvocarSincronizacaoFinalizadaComSucesso();
            InvocarReiniciarAplicativo();
        }

        /// <summary>
        /// Failure sets ForcarSincronizar, so the next login-and-sync attempt syncs again instead
        /// of going straight to a restart.
        /// </summary>
        private void AlterarEstadoDoColaboradorMulticontaAposSincronizacao(ColaboradorMulticonta colaboradorMulticonta, bool sincronizacaoTeveSucesso)
        {
            if (sincronizacaoTeveSucesso)
            {
                colaboradorMulticonta.ForcarSincronizar = false;
                colaboradorMulticonta.SincronizacaoAtiva = true;
                colaboradorMulticonta.Salvar();
            } else {
                colaboradorMulticonta.ForcarSincronizar = true;
                colaboradorMulticonta.Salvar();
            }
        }

        private void FazerLogoutDeTodosOsColaboradoresMulticonta()
        {
            foreach (var colaboradorMulticonta in ColaboradorMulticonta.BuscarTodos())
            {
                colaboradorMulticonta.EmUso = false;
                colaboradorMulticonta.Salvar();
            }
        }

        private void AtivarEmpresaMulticonta()
        {
            MobileBD.MigrarMobileBD();
            InvocarReiniciarAplicativo();
        }

        /// <summary>
        /// The sincronizador is disposed when the block ends. On success the order is metrics,
        /// success notifications, a cancellable three-second wait, close, then the result event. A
        /// non-success status goes through NotificarErro. The finally block raises
        /// AoFinalizarSincronizacao on every path, including the returns.
        /// </summary>
        private async Task<(bool SincronizouComSucesso, StatusSincronizacao StatusDaSincronizacao)> ExecutarSincronizacaoAsync(string authBasic, CancellationToken token)
        {
            using (var sincronizador = CriarSincronizador(authBasic))
            {
                try
                {
                    InvocarSincronizacaoIniciada();
                    var resultado = await sincronizador.SincronizarModels();

                    if (resultado.Status != StatusSincronizacao.Sucesso)
                    {
                        NotificarErro(resultado);
                        return (false, resultado.Status);
                    }

                    EnviarEventoDeLoginParaFirebase();

                    InvocarSincronizacaoFinalizadaComSucesso();
                    // Keeps the success state visible for three seconds before closing. Cancelling
                    // here throws OperationCanceledException, so the close and the result event
                    // are skipped.
                    await Task.Delay(TimeSpan.FromSeconds(3), token);
                    InvocarFechar();
                    InvocarSincronizacaoResultado(resultado);
                    return (true, resultado.Status);
                }
                catch (OperationCanceledException)
                {
                    // cancelado, não fazer nada
                }
                catch (Exception e)
                {
                    InvocarSincronizacaoFinalizadaComErro(e);
                    DevLogGateway.LogarErro(e);
                }
                finally
                {
                    InvocarSincronizacaoFinalizada();
                }
            }
            
            // Reached only after cancellation or an exception, so callers see a failed sync with
            // ErroLogin, which does not trigger the blocked-collaborator handling.
            return (false, StatusSincronizacao.ErroLogin);
        }

        /// <summary>
        /// Does nothing when no metrics service was supplied. The collaborator is looked up by the
        /// logged-in company's collaborator ID, and its company, ID, email and client flag are sent
        /// as user properties before the sync event.
        /// </summary>
        private void EnviarEventoDeLoginParaFirebase()
        {
            if (_metricas != null)
            {
                if (_colaboradorGatewaySqlite == null)
                {
                    _colaboradorGatewaySqlite = ColaboradorGatewaySQLiteFactory.Make();
                }

                var colaborador = _colaboradorGatewaySqlite.BuscarPorId(Sessao.sessao.EmpresaLogada.ColaboradorLogadoID);

                _metricas.DefinirUserProperties(
                    colaborador.EmpresaID,
                    colaborador.ID,
                    colaborador.Email,
                    Sessao.sessao.EmpresaLogada.IsCliente);
                _metricas.LogarEventoSincronizacao();
            }
        }

        /// <summary>
        /// Login, lost-access and blocked statuses close the screen and publish the result instead
        /// of showing the error state, leaving the retry and cancel controls untouched.
        /// </summary>
        private void NotificarErro(ResultadoSincronizacao resultado)
        {
            if (StatusDeveDirecionarParaLogin(resultado.Status))
            {
                InvocarFechar();
                InvocarSincronizacaoResultado(resultado);
            }
            else
            {
                InvocarSincronizacaoFinalizadaComErro(resultado);
            }
        }

        private bool StatusDeveDirecionarParaLogin(StatusSincronizacao status)
        {
            return status == StatusSincronizacao.ErroLogin
                   || status == StatusSincronizacao.PerdeuAcesso
                   || status == StatusSincronizacao.ColaboradorBloqueado;
        }

        /// <summary>
        /// The outside start event fires before the child view models reset, and the entity view
        /// model then raises start for every group.
        /// </summary>
        private void InvocarSincronizacaoIniciada()
        {
            AoIniciarSincronizacao?.Invoke(this, EventArgs.Empty);
            CabecalhoViewModel.NotificarSincronizacaoIniciada();
            SincronizacaoProgressoGeralViewModel.NotificarSincronizacaoIniciada();
            EntidadesViewModel.NotificarSincronizacaoIniciada();
            TentarNovamenteViewModel.NotificarSincronizacaoIniciada();
            CancelarViewModel.NotificarSincronizacaoIniciada();
        }

        private void InvocarSincronizacaoFinalizadaComSucesso()
        {
            AoFinalizarSincronizacaoComSucesso?.Invoke(this, EventArgs.Empty);
            SincronizacaoProgressoGeralViewModel.NotificarSincronizacaoFinalizadaComSucesso();
            TentarNovamenteViewModel.NotificarSincronizacaoFinalizadaComSucesso();
            BotaoDetalhesViewModel.NotificarSincronizacaoFinalizadaComSucesso();
            CancelarViewModel.NotificarSincronizacaoFinalizadaComSucesso();
            CabecalhoViewModel.NotificarSincronizacaoFinalizadaComSucesso();
        }

        /// <summary>
        /// The generic error reset runs first, so the header's specific text, set afterwards, is
        /// the one left showing. Only this variant updates the entity groups.
        /// </summary>
        private void InvocarSincronizacaoFinalizadaComErro(ResultadoSincronizacao resultado)
        {
            InvocarSincronizacaoFinalizadaComErro();
            CabecalhoViewModel.NotificarSincronizacaoFinalizadaComErro(resultado);
            EntidadesViewModel.NotificarSincronizacaoFinalizadaComErro(resultado);
        }

        /// <summary>
        /// Exceptions leave the entity groups as they were.
        /// </summary>
        private void InvocarSincronizacaoFinalizadaComErro(Exception e)
        {
            InvocarSincronizacaoFinalizadaComErro();
            CabecalhoViewModel.NotificarSincronizacaoFinalizadaComErro(e);
        }

        private void InvocarSincronizacaoFinalizadaComErro()
        {
            AoFinalizarSincronizacaoComErro?.Invoke(this, EventArgs.Empty);
            CabecalhoViewModel.NotificarSincronizacaoFinalizadaComErro();
            SincronizacaoProgressoGeralViewModel.NotificarSincronizacaoFinalizadaComErro();
            TentarNovamenteViewModel.NotificarSincronizacaoFinalizadaComErro();
            BotaoDetalhesViewModel.NotificarSincronizacaoFinalizadaComErro();
            CancelarViewModel.NotificarSincronizacaoFinalizadaComErro();
        }

        private void InvocarFechar()
        {
            Fechar = true;
        }

        private void InvocarReiniciarAplicativo()
        {
            AoReiniciarAplicativo?.Invoke(this, EventArgs.Empty);
        }

        private void InvocarSincronizacaoResultado(ResultadoSincronizacao resultado)
        {
            AoFinalizarSincronizacaoComResultado?.Invoke(this, new SincronizacaoFinalizadaEventArgs(resultado));
        }

        private void InvocarSincronizacaoFinalizada()
        {
            AoFinalizarSincronizacao?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each run gets a new downloader, so the entity and progress view models are wired again
        /// every time.
        /// </summary>
        private Sincronizador CriarSincronizador(string authBasic)
        {
            var sincronizador = new Sincronizador(authBasic, DevLogGateway.LogarErro);
            EntidadesViewModel.ObservarSincronizador(sincronizador.NovoSincronizadorDownload);
            SincronizacaoProgressoGeralViewModel.ObservarSincronizador(sincronizador);
            return sincronizador;
        }
    }
}
