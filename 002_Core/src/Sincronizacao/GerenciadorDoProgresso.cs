/*
 * Tracks progress for a sync run. Each Avancar call adds an equal share of 100 and reports the
 * rounded total. A stopwatch is kept per model in a concurrent dictionary, and start, success and
 * error events are raised for each model. The no-argument Iniciar must run before Finalizar(bool),
 * because it creates the overall timer.
 */
namespace Core.Sincronizacao
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using Core.Infraestrutura.Utils;

    public class GerenciadorDoProgresso : IDisposable
    {
        private readonly IProgress<int> _progress;

        private decimal _progressoGeral;

        private readonly decimal _porcentagemDeCadaModel;

        private Stopwatch _timerGeral;

        private readonly ConcurrentDictionary<ModelSincronizacao, Stopwatch> _timerPorModel;

        public GerenciadorDoProgresso(IProgress<int> progress, int quantidadeDeModels)
        {
            _progress = progress;
            _progressoGeral = 0;
            // A zero model count throws DivideByZeroException. With 3 models each share is 33.333…
            // in decimal, and three calls sum to 99.999…, which is reported as 100.
            _porcentagemDeCadaModel = 100 / (decimal)quantidadeDeModels;

            _timerPorModel = new ConcurrentDictionary<ModelSincronizacao, Stopwatch>();
        }

        public event EventHandler<ModelSincronizacaoEventArgs> AoIniciarSincronizacao;
        public event EventHandler<ModelSincronizacaoEventArgs> AoFinalizarSincronizacaoComSucesso;
        public event EventHandler<ModelSincronizacaoEventArgs> AoFinalizarSincronizacaoComErro;

        public void Avancar()
        {
            _progressoGeral += _porcentagemDeCadaModel;
            // Convert.ToInt32 rounds half to even, so 12.5 is reported as 12 and 13.5 as 14.
            _progress?.Report(Convert.ToInt32(_progressoGeral));
        }

        public void Iniciar()
        {
            _timerGeral = new Stopwatch();
            _timerGeral.Start();
        }

        public void Finalizar(bool sucesso)
        {
            // _timerGeral is null until Iniciar() runs, so calling this first throws.
            _timerGeral.Stop();

            if (Sessao.sessao.EmpresaLogada.PrimeiraSincronizacao)
            {
                SincronizacaoLog.FinalizouAPrimeiraSincronizacao(sucesso);
            }
        }

        public void Iniciar(ModelSincronizacao modelSincronizacao)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // If the same model starts twice, the first stopwatch is kept, but the start event is
            // still raised.
            _timerPorModel.TryAdd(modelSincronizacao, stopwatch);
            // The model is turned into ModelSincronizacaoEventArgs by its implicit conversion.
            AoIniciarSincronizacao?.Invoke(this, modelSincronizacao);
        }

        public void Finalizar(ModelSincronizacao modelSincronizacao, bool modelSincronizadoComSucesso)
        {
            // A model that was never started raises no event at all.
            if (!_timerPorModel.TryGetValue(modelSincronizacao, out var timer))
            {
                return;
            }

            timer.Stop();

            if (modelSincronizadoComSucesso)
            {
                AoFinalizarSincronizacaoComSucesso?.Invoke(this, modelSincronizacao);
            }
            else
            {
                AoFinalizarSincronizacaoComErro?.Invoke(this, modelSincronizacao);
            }
        }

        private bool NaoFoiIniciado(ModelSincronizacao modelSincronizacao)
        {
            return !_timerPorModel.ContainsKey(modelSincronizacao);
        }

        public void Dispose()
        {
            // Removes all subscribers, so any later calls raise no events.
            AoIniciarSincronizacao = null;
            AoFinalizarSincronizacaoComSucesso = null;
            AoFinalizarSincronizacaoComErro = null;
        }
    }
}
