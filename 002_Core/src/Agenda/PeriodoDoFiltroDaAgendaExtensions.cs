using System;

namespace Core.Agenda
{
    public static class PeriodoDoFiltroDaAgendaExtensions
    {
        /// <summary>
        /// obterHoje lets callers fix "today", for example in tests. Any period other than this
        /// month, last month or today gives today minus three months.
        /// </summary>
        public static DateTime ObterDataInicio(this PeriodoDoFiltroDaAgenda @this, Func<DateTime> obterHoje = null)
        {
            var hoje = obterHoje?.Invoke() ?? DateTime.Today;
            switch (@this)
            {
                case PeriodoDoFiltroDaAgenda.EsteMes: return new DateTime(year: hoje.Year, month: hoje.Month, day: 1);
                case PeriodoDoFiltroDaAgenda.UltimoMes: return new DateTime(year: hoje.Year, month: hoje.Month, day: 1).AddMonths(-1);
                case PeriodoDoFiltroDaAgenda.Hoje: return hoje;
                default: return hoje.AddMonths(-3);
            }
        }

        public static DateTime ObterDataFim(this PeriodoDoFiltroDaAgenda @this, Func<DateTime> obterHoje = null)
        {
            var hoje = obterHoje?.Invoke() ?? DateTime.Today;
            switch (@this)
            {
                // Last day of the month at midnight, e.g. any day in February 2024 gives 29
                // February 00:00. Times later on that day fall outside the range.
                case PeriodoDoFiltroDaAgenda.EsteMes: return new DateTime(year: hoje.Year, month: hoje.Month, day: 1).AddMonths(1).AddDays(-1);
                // Last day of the previous month, e.g. in March this gives 28 or 29 February.
                case PeriodoDoFiltroDaAgenda.UltimoMes: return new DateTime(year: hoje.Year, month: hoje.Month, day: 1).AddDays(-1);
                // Overdue: up to the last second of yesterday, so FiltroDaAgenda.EhFiltroDeEventosAtrasados holds.
                case PeriodoDoFiltroDaAgenda.Atrasados: return hoje.AddSeconds(-1);
                // Today up to its last second, as in FiltroDaAgenda.CriarFiltroDeBadgeDaAgenda.
                case PeriodoDoFiltroDaAgenda.Hoje: return hoje.AddDays(1).AddSeconds(-1);
                default: return hoje.AddMonths(3);
            }
        }
    }
}
