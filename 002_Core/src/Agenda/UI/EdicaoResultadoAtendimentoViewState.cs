/*
 * Immutable snapshot of the result-editing screen: ids, client name, chosen result, details and
 * the available results. Only atendimentoId and cliente are required. A null results list becomes
 * a new empty list, so Resultados is never null. CreatePlaceholder builds a state with id 0, an
 * empty client name, no result and empty details.
 */
using System.Collections.Generic;

namespace Core.Agenda.UI
{
    public sealed class EdicaoResultadoAtendimentoViewState
    {
        public EdicaoResultadoAtendimentoViewState(int atendimentoId, string cliente, ResultadoAtendimentoViewState resultado = null,
            string detalhes = "", IList<ResultadoAtendimentoViewState> resultados = null, int pedidoId = 0, int eventoId = 0)
        {
            AtendimentoId = atendimentoId;
            Cliente = cliente;
            Resultado = resultado;
            Detalhes = detalhes;
            Resultados = resultados ?? new List<ResultadoAtendimentoViewState>();
            PedidoId = pedidoId;
            EventoId = eventoId;
        }

        public int AtendimentoId { get; }

        public string Cliente { get; }

        public ResultadoAtendimentoViewState Resultado { get; }

        public string Detalhes { get; }

        public IList<ResultadoAtendimentoViewState> Resultados { get; }

        public int PedidoId { get; }

        public int EventoId { get; }

        public static EdicaoResultadoAtendimentoViewState CreatePlaceholder()
        {
            return new EdicaoResultadoAtendimentoViewState(0, string.Empty);
        }
    }
}
