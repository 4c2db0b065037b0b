/*
 * The two tabs of the agenda listing: scheduled items and completed items.
 */
namespace Core.Agenda.UI
{
    public enum AbaDaListagemAgendaEnum
    {
        Programados,
        Realizados
    }
}
