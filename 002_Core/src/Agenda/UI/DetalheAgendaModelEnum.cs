/*
 * Which kind of record an agenda detail shows, an event or an atendimento, starting at 1.
 */
namespace Core.Agenda.UI
{
    public enum DetalheAgendaModelEnum
    {
        Evento = 1,
        Atendimento = 2
    }
}
