
/*
 * Carries the navigation arguments for the detail screen: an id plus whether it names an event or
 * an atendimento, created only through the two factories. EhEventoRoteiro is true whenever the id
 * is 0, whichever model is set.
 */
namespace Core.Agenda.UI
{
    public sealed class DetalheAgendaParametros
    {
        public bool EhEventoRoteiro => ModelId == 0;
        public DetalheAgendaModelEnum Model { get; private set; } = DetalheAgendaModelEnum.Evento;

        private DetalheAgendaParametros(int modelId)
        {
            ModelId = modelId;
        }

        public int ModelId { get; }

        public static DetalheAgendaParametros CriarParaDetalheDoEvento(int eventoId)
        {
            return new DetalheAgendaParametros(eventoId) { Model = DetalheAgendaModelEnum.Evento };
        }

        public static DetalheAgendaParametros CriarParaDetalheDoAtendimento(int atendimentoId)
        {
            return new DetalheAgendaParametros(atendimentoId) { Model = DetalheAgendaModelEnum.Atendimento };
        }

        public override string ToString()
        {
            // Produces, for example, "{ModelId:5, Model:Atendimento}". The tripled braces emit one
            // literal brace on each side.
            return $"{{{nameof(ModelId)}:{ModelId}, {nameof(Model)}:{Model}}}";
        }
    }
}
