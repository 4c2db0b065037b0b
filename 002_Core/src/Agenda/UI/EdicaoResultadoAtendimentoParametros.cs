/*
 * Carries the inputs for the atendimento-result screen; the factory methods fix which combination
 * of ids selects each branch of EdicaoResultadoAtendimentoController.ObterAsync.
 */
namespace Core.Agenda.UI
{
    public sealed class EdicaoResultadoAtendimentoParametros
    {
        public ItemProgramadoAgendaViewState ItemProgramado;
        /// <summary>
        /// Omitted arguments default to 0, false and null, which the controller reads as not given.
        /// </summary>
        public EdicaoResultadoAtendimentoParametros(int atendimentoId, int pedidoId = 0, int eventoId = 0, bool ehFluxoDeRegistrarMotivoDoCancelamento = false, ItemProgramadoAgendaViewState itemProgramado = null)
        {
            AtendimentoId = atendimentoId;
            PedidoId = pedidoId;
            EventoId = eventoId;
            EhFluxoDeRegistrarMotivoDoCancelamento = ehFluxoDeRegistrarMotivoDoCancelamento;
            ItemProgramado = itemProgramado;
        }

        public int AtendimentoId { get; }
        public int PedidoId { get; }
        public int EventoId { get; }
        public bool EhFluxoDeRegistrarMotivoDoCancelamento { get; }

        public static EdicaoResultadoAtendimentoParametros MakeRegistrarResultadoAtendimento(int atendimentoId)
            => new EdicaoResultadoAtendimentoParametros(atendimentoId);

        /// <summary>
        /// Sets both the flag and a pedido id, the pair the controller requires before it takes the
        /// cancellation flow.
        /// </summary>
        public static EdicaoResultadoAtendimentoParametros MakeRegistrarMotivoDoCancelamento(int pedidoId)
            => new EdicaoResultadoAtendimentoParametros(0, pedidoId, 0, true);

        public static EdicaoResultadoAtendimentoParametros MakeConfirmarRealizarEventoERegistrarResultadoAtendimento(int eventoId)
            => new EdicaoResultadoAtendimentoParametros(0, 0, eventoId);

        /// <summary>
        /// All ids are 0, so the controller skips the earlier branches and builds a new state from
        /// the item's client.
        /// </summary>
        public static EdicaoResultadoAtendimentoParametros MakeRealizarEvento(ItemProgramadoAgendaViewState item)
        {
            return new EdicaoResultadoAtendimentoParametros(0, 0, 0, false, item);
        }
    }
}
