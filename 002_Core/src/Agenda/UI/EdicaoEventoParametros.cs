/*
 * Parameters for the event editing screen, where an EventoId of 0 means creating a new event and
 * any other value edits that event.
 */
namespace Core.Agenda.UI
{
    public sealed class EdicaoEventoParametros
    {
        public EdicaoEventoParametros(int eventoId = 0) => EventoId = eventoId;

        public int EventoId { get; }

        public static EdicaoEventoParametros MakeCadastro() => new EdicaoEventoParametros();

        public static EdicaoEventoParametros MakeEdicao(int eventoId) => new EdicaoEventoParametros(eventoId);
    }
}
