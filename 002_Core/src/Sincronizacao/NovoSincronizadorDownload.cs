/*
 * Downloads server changes for a set of sync models and saves them locally, with up to five models
 * running at a time. BuscarModels starts one task per model. Each task pages through the API via
 * BaixarESalvar, which calls the model's own Baixar and Salvar with the shared Flurl client and
 * gateway. Any failed download, failed save or thrown exception clears the shared _sucesso flag,
 * and that flag becomes the overall result. A GerenciadorDoProgresso tracks per-model and overall
 * progress, and its start and finish events are relayed to this class's events.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Flurl.Http;
using Flurl.Http.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Sincronizacao
{
    public class NovoSincronizadorDownload : INovoSincronizadorDownload, IDisposable
    {
        private const int NumeroMaximoDeConexoes = 5;
        private readonly string _authBasic;
        private readonly FlurlClient _client;
        private readonly ISincronizadorGateway _gateway;

        /// <summary>
        /// Shared by all concurrent model tasks and reset to true at the start of each BuscarModels
        /// call; any failure sets it false and nothing sets it back within the run.
        /// </summary>
        private bool _sucesso;

        public NovoSincronizadorDownload(ISincronizadorGateway sincronizadorGateway, string authBasic)
        {
            _gateway = sincronizadorGateway;
            _authBasic = authBasic;
            _client = CriarCliente();
        }

        public event EventHandler<ModelSincronizacaoEventArgs> AoPrepararSincronizacao;

        public event EventHandler<ModelSincronizacaoEventArgs> AoIniciarSincronizacao;

        public event EventHandler<ModelSincronizacaoEventArgs> AoFinalizarSincronizacaoComSucesso;

        public event EventHandler<ModelSincronizacaoEventArgs> AoFinalizarSincronizacaoComErro;

        /// <summary>
        /// Read only when BuscarModels builds the progress manager, so it must be set before that
        /// call for reports to reach it.
        /// </summary>
        public IProgress<int> Progress { private get; set; }

        public async Task<bool> BuscarModels(List<ModelSincronizacao> modelsParaSincronizar = null)
        {
            Cached.Clear();

            // With no list given, every registered model with BuscarAlteracoes set is synced; an
            // empty list passed by the caller is used as is and syncs nothing.
            if (modelsParaSincronizar == null)
            {
                modelsParaSincronizar = ModelsSincronizacao.Models.Where(m => m.BuscarAlteracoes).ToList();
            }

            // Fires for every model before any download starts, passing the model itself as the
            // event argument.
            modelsParaSincronizar.ForEach(model => AoPrepararSincronizacao?.Invoke(this, model));

            _sucesso = true;

            var gerenciadorDoProgresso = CriarGerenciadorDoProgresso(modelsParaSincronizar.Count);

            gerenciadorDoProgresso.Iniciar();

            var throtter = new SemaphoreSlim(NumeroMaximoDeConexoes);

            // One task per model is started at once; the semaphore lets at most five past
            // WaitAsync, and the rest wait for a slot.
            await Task.WhenAll(modelsParaSincronizar.Select(async (modelSincronizacao) =>
            {
                var modelSincronizadoComSucesso = true;

                try
                {
                    await throtter.WaitAsync();

                    gerenciadorDoProgresso.Iniciar(modelSincronizacao);

                    await AppTask.Run(async () =>
                    {
                        await BaixarESalvar(modelSincronizacao);
                    });
                }
                catch (Exception)
                {
                    // Any exception, including the one BaixarESalvar throws for a failed page,
                    // marks this model and the whole run as failed without stopping the other
                    // models.
                    _sucesso = false;
                    modelSincronizadoComSucesso = false;
                }
                finally
                {
                    // Released in finally so a failed model still frees its slot for a waiting
                    // one.
                    throtter.Release();
                }

                // Runs after the slot is released and for failed models too, since the catch above
                // swallows the exception.
                gerenciadorDoProgresso.Finalizar(modelSincronizacao, modelSincronizadoComSucesso);
                gerenciadorDoProgresso.Avancar();
            }));

            // Runs only after every model task has completed, so it reports the final value of
            // _sucesso.
            gerenciadorDoProgresso.Finalizar(_sucesso);

            gerenciadorDoProgresso.Dispose();
            
            return _sucesso;
        }

        private FlurlClient CriarCliente()
        {
            FlurlClient cliente = new FlurlClient();

            // Each request may run up to three minutes before timing out.
            cliente.Settings = new ClientFlurlHttpSettings
            {
                Timeout = System.TimeSpan.FromMinutes(3)
            };
            cliente.Headers.Add("Authorization", "Basic " + _authBasic);
            // The company ID is read from the session when the client is created, so every request
            // carries the company that was logged in at construction time.
            cliente.Headers.Add("TORBETEC-EMPRESA", Sessao.sessao.EmpresaLogada.ID.ToString());

            return cliente;
        }

        /// <summary>
        /// Downloads one page and saves it, recursing for the next page while the page was saved
        /// and the model asks to continue. Example: pages answering continue, continue, stop give
        /// three downloads, three saves and recursion depth three. A failed save stops the paging;
        /// once deeper pages return, a failed download or save at this level throws, and
        /// BuscarModels catches it.
        /// </summary>
        private async Task BaixarESalvar(ModelSincronizacao modelSincronizacao)
        {
            var (dados, continuarBaixando, baixouComSucesso) = await Baixar(modelSincronizacao);

            var salvoComSucesso = await Salvar(modelSincronizacao, dados);

            if (salvoComSucesso && continuarBaixando)
            {
                await BaixarESalvar(modelSincronizacao);
            }

            if (!salvoComSucesso || !baixouComSucesso)
            {
                throw ModelSincronizacaoException.CreateFalhaAoSincronizarModel(modelSincronizacao.Nome, null);
            }
        }

        /// <summary>
        /// Delegates the request to the model, passing the model itself, the shared client, the API
        /// URL fetched anew for every page, and the gateway; a failed download also clears
        /// _sucesso.
        /// </summary>
        private async Task<(IEnumerable<IModel> dados, bool continuarBaixando, bool baixouComSucesso)> Baixar(ModelSincronizacao modelSincronizacao)
        {
            var (sucesso, dados, continuarBaixando) = await modelSincronizacao.Baixar(modelSincronizacao, _client, await ObterUrlDaApi.ExecutarAsync(), _gateway);

            if (!sucesso)
            {
                _sucesso = false;
            }

            return (dados, continuarBaixando, sucesso);
        }

        /// <summary>
        /// Delegates saving to the model; a false result clears _sucesso and is returned so
        /// BaixarESalvar stops paging.
        /// </summary>
        private async Task<bool> Salvar(ModelSincronizacao modelSincronizacao, IEnumerable<IModel> modelsBaixados)
        {
            var sucesso = await modelSincronizacao.Salvar(modelSincronizacao, modelsBaixados, _gateway);

            if (!sucesso)
            {
                _sucesso = false;
            }

            return sucesso;
        }

        /// <summary>
        /// Builds the manager for the given model count and forwards its three start and finish
        /// events to this instance's events, passing the manager's sender and arguments through
        /// unchanged.
        /// </summary>
        private GerenciadorDoProgresso CriarGerenciadorDoProgresso(int quantidadeDeModels)
        {
            var gerenciadorDoProgresso = new GerenciadorDoProgresso(Progress, quantidadeDeModels);
            gerenciadorDoProgresso.AoIniciarSincronizacao += (sender, args) => AoIniciarSincronizacao?.Invoke(sender, args);
            gerenciadorDoProgresso.AoFinalizarSincronizacaoComSucesso += (sender, args) => AoFinalizarSincronizacaoComSucesso?.Invoke(sender, args);
            gerenciadorDoProgresso.AoFinalizarSincronizacaoComErro += (sender, args) => AoFinalizarSincronizacaoComErro?.Invoke(sender, args);
            return gerenciadorDoProgresso;
        }

        /// <summary>
        /// Disposes the shared HTTP client and drops every event subscriber, so later events reach
        /// no one.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();

            AoPrepararSincronizacao = null;
            AoIniciarSincronizacao = null;
            AoFinalizarSincronizacaoComSucesso = null;
            AoFinalizarSincronizacaoComErro = null;
        }
    }
}
