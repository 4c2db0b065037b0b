/*
 * Holds the overall progress percentage, the status text and a timer for the sync screen, raising
 * events when progress or status is assigned. Start resets progress to 0 and starts the timer.
 * Success or failure stops the timer, sets progress to 100 and picks the matching status.
 */
using System;

namespace Core.Sincronizacao.UI
{
    public class SincronizacaoProgressoGeralViewModel
    {
        private const int ProgressoMaximo = 100;
        private const int ProgressoMinimo = 0;

        public const string StatusBaixandoEConfigurando = "Baixando e configurando…";
        public const string StatusSincronizacaoConcluida = "Sincronização concluída";
        public const string StatusSincronizacaoNaoConcluida = "Sincronização não concluída";

        private int _progresso;
        private string _status = StatusBaixandoEConfigurando;

        public TimerViewModel Timer { get; } = new TimerViewModel();

        public event Action<int> ProgressoAtualizado;
        public event Action<string> StatusAtualizado;

        public int Progresso
        {
            get => _progresso;
            set
            {
                _progresso = value;
                ProgressoAtualizado?.Invoke(_progresso);
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                StatusAtualizado?.Invoke(_status);
            }
        }

        public void NotificarSincronizacaoIniciada()
        {
            Timer.IniciarTemporizador();
            Progresso = ProgressoMinimo;
            Status = StatusBaixandoEConfigurando;
        }

        public void NotificarSincronizacaoFinalizadaComErro()
        {
            Timer.FinalizarTemporizador();
            Progresso = ProgressoMaximo;
            Status = StatusSincronizacaoNaoConcluida;
        }
        
        public void NotificarSincronizacaoFinalizadaComSucesso()
        {
            Timer.FinalizarTemporizador();
            Progresso = ProgressoMaximo;
            Status = StatusSincronizacaoConcluida;
        }
    
        /// <summary>
        /// Replaces the downloader's progress reporter with one that writes straight into
        /// Progresso, without clamping to 0–100. Progress&lt;int&gt; posts reports to the
        /// synchronization context captured at this call, if there is one, so updates reach
        /// listeners on that context.
        /// </summary>
        public void ObservarSincronizador(Sincronizador sincronizador)
        {
            sincronizador.NovoSincronizadorDownload.Progress = new Progress<int>((progresso) => Progresso = progresso);
        }
    }
}
