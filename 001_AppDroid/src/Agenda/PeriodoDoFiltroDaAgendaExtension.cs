using Core.Agenda;

namespace App.Droid.Agenda
{
    /// <summary>
    /// Maps the agenda filter chips to periods and back.
    /// </summary>
    public static class PeriodoDoFiltroDaAgendaExtension
    {
        public static PeriodoDoFiltroDaAgenda ConverterDeAndroidId(int id)
        {
            switch (id)
            {
                case Resource.Id.chip_filtro_agenda_atrasados:
                    return PeriodoDoFiltroDaAgenda.Atrasados;
                case Resource.Id.chip_filtro_agenda_hoje:
                    return PeriodoDoFiltroDaAgenda.Hoje;
                case Resource.Id.chip_filtro_agenda_todos:
                    return PeriodoDoFiltroDaAgenda.Todos;
                default:
                    return PeriodoDoFiltroDaAgenda.Todos;
            }
        }

        public static int ConverterParaAndroidId(PeriodoDoFiltroDaAgenda periodo)
        {
            switch (periodo)
            {
                case PeriodoDoFiltroDaAgenda.Atrasados:
                    return Resource.Id.chip_filtro_agenda_atrasados;
                case PeriodoDoFiltroDaAgenda.Hoje:
                    return Resource.Id.chip_filtro_agenda_hoje;
                case PeriodoDoFiltroDaAgenda.Todos:
                    return Resource.Id.chip_filtro_agenda_todos;
                default:
                    return Resource.Id.chip_filtro_agenda_todos;
            }
        }
    }
}
