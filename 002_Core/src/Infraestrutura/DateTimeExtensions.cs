/*
 * Formats dates as Portuguese display text, using relative words for nearby days and culture names
 * otherwise. PorExtenso joins the long date with the time, and leaves the time out when it is
 * exactly midnight.
 */
using System;
using System.Globalization;

namespace Core.Infraestrutura
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Obtém o dia da semana em português correspondente à DataHora informada
        /// </summary>
        /// <param name="this">Data a ser obtido o dia da semana</param>
        /// <returns>Dia da semana</returns>
        public static string ObterDiaDaSemana(this DateTime @this)
        {
            // Comparing only the date part lets any time of day match today, tomorrow or
            // yesterday.
            var diasAvaliados = @this.Date;

            if (diasAvaliados == DateTime.Today)
                return "Hoje";
            if (diasAvaliados == DateTime.Today.AddDays(1))
                return "Amanhã";
            if (diasAvaliados == DateTime.Today.AddDays(-1))
                return "Ontem";

            return @this.DayOfWeek.ObterDiaDaSemana();
        }

        /// <summary>
        /// The month name comes from the current culture with trailing periods trimmed, so an
        /// abbreviation such as "jan." becomes "jan".
        /// </summary>
        public static string ObterNomeDoMesAbreviado(this DateTime @this)
            => CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(@this.Month).TrimEnd('.');

        public static string PorExtenso(this DateTime @this)
            => $"{@this.DataPorExtenso()}{@this.HorarioPorExtenso(", às ")}";

        public static string DataPorExtenso(this DateTime @this)
        {
            var diaDaSemana = ObterDiaDaSemana(@this).PrimeiraLetraMaiuscula();
            var diaEMes = $"{@this.Day:00} {ObterNomeDoMesAbreviado(@this).PrimeiraLetraMaiuscula()}";
            var ano = $"{@this.Year}";
            return $"{diaDaSemana}, {diaEMes} {ano}";
        }

        public static string HorarioPorExtenso(this DateTime @this, string prefixo = "")
        {
            // A value at exactly midnight is treated as date-only, so PorExtenso ends after the
            // year. At 14:05 with the prefix ", às " it appends ", às 14:05".
            if (@this.TimeOfDay == TimeSpan.Zero)
                return string.Empty;

            return prefixo + @this.ToString("HH:mm");
        }
    }
}
