using System;

namespace Core.Sincronizacao
{
    /// <summary>
    /// Progress is capped at 100 in the descriptive constructors. The status-based constructor
    /// passes Processados through unchanged.
    /// </summary>
    public class ProgressoSincronizacaoEventArgs : EventArgs
    {
        public readonly EtapasSincronizacao Etapa;

        /// <summary>
        /// Nome do model que está sendo sincronizado no momento.
        /// </summary>
        public readonly string Descricao;
        public readonly double Progresso;

        /// <summary>
        /// Estimativa de tempo para salvar os registros.
        /// </summary>
        public readonly TimeSpan Estimativa;
        /// <summary>
        /// ProgressoFinal is set only by the status-based constructor. The other constructors leave
        /// it at 0.
        /// </summary>
        public readonly int ProgressoFinal;

        public ProgressoSincronizacaoEventArgs(EtapasSincronizacao etapa, double progresso)
            : this(string.Empty, TimeSpan.MinValue, etapa, progresso)
        {
        }

        /// <summary>
        /// Construtor usado para informar o progresso do model com descrição e estimativa de tempo
        /// </summary>
        /// <param name="etapa">Etapa da sincronização</param>
        /// <param name="descricao">Descricao da etapa em execução</param>
        /// <param name="estimativa">Estimativa de tempo</param>
        /// <param name="progresso">Progresso da execução</param>
        public ProgressoSincronizacaoEventArgs(
            String descricao,
            TimeSpan estimativa,
            EtapasSincronizacao etapa,
            Double progresso)
        {
            Descricao = descricao;
            Estimativa = estimativa;
            Etapa = etapa;
            // Values above 100 are clamped. Negative values are not.
            Progresso = progresso > 100 ? 100 : progresso;
        }

        /// <summary>
        /// Construtor usado para informar o progresso do model com descrição model e estimativa de tempo
        /// </summary>
        /// <param name="statusProgressoSincronizacao">Status de progresso da sincronização</param>
        public ProgressoSincronizacaoEventArgs(StatusProgressoSincronizacao statusProgressoSincronizacao)
        {
            Descricao = statusProgressoSincronizacao.NomeJsonObject;
            Estimativa = statusProgressoSincronizacao.EstimativaTempo;
            Etapa = statusProgressoSincronizacao.EtapasSincronizacao;
            Progresso = statusProgressoSincronizacao.Processados;
            // Convert.ToInt32 rounds to even, so 2.5 becomes 2 and 3.5 becomes 4.
            ProgressoFinal = Convert.ToInt32(statusProgressoSincronizacao.ProgressoFinal);
        }
    }
}
