/*
 * Sorts agenda items by the calendar day of their summary time, then by Ordem within each day,
 * ignoring the time of day.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Agenda.UI
{
    public static class ListagemAgendaViewModelExtension
    {
        public static IEnumerable<ItemProgramadoAgendaViewState> OrdenarPorData(this IEnumerable<ItemProgramadoAgendaViewState> itens)
        {
            return itens.OrderBy(evento => evento.Sumario.Horario.Date).ThenBy(evento => evento.Ordem);
        }
    }
}
