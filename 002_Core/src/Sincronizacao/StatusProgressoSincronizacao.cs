/*
 * Holds a snapshot of sync progress: the current stage, the processed count, a progress value and
 * an estimate of the time left. The estimate assumes the rate seen so far stays the same.
 */
using System;

namespace Core.Sincronizacao
{
    public class StatusProgressoSincronizacao
    {
        public StatusProgressoSincronizacao(double progressoFinal, int processados, EtapasSincronizacao etapaSincronizacao, TimeSpan estimativaTempo)
        {
            ProgressoFinal = progressoFinal;
            EtapasSincronizacao = etapaSincronizacao;
            Processados = processados;
            EstimativaTempo = estimativaTempo;
        }

        #region Propriedades

        public double ProgressoFinal { get; set; }

        public EtapasSincronizacao EtapasSincronizacao { get; }

        public TimeSpan EstimativaTempo { get; private set; }

        public string NomeJsonObject { get; set; }

        public int Processados { get; private set; }

        #endregion

        #region Métodos

        public void ProgredirProcessados()
        {
            Processados++;
        }

        public void AtualizarEstimativaTempo(DateTime tempoInicio, int processados, int qtdeTotalRegistros)
        {
            EstimativaTempo = TimeSpan.FromMinutes(CalcularEstimativaMinutos(tempoInicio, processados, qtdeTotalRegistros));
        }

        /// <summary>
        /// Projects the total time from the elapsed time and the share done, then rounds the
        /// remainder up to whole minutes. For example, 30 s elapsed with 10 of 100 done gives 300 s
        /// in total, so 270 s remain and the result is 5 minutes. A count of 0 is treated as 1 to
        /// avoid dividing by zero.
        /// </summary>
        private int CalcularEstimativaMinutos(DateTime tempoInicio, int processados, int qtdeTotalRegistros)
        {
            processados = processados == 0 ? 1 : processados;

            var totalSegundos = (DateTime.Now - tempoInicio).TotalSeconds;
            var estimativaTempoSegundos = Convert.ToInt32(Math.Ceiling(totalSegundos * qtdeTotalRegistros / processados));

            return Convert.ToInt32(Math.Ceiling((estimativaTempoSegundos - totalSegundos) / 60));
        }

        #endregion
    }
}
