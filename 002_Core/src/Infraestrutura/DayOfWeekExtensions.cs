using System;
using System.Globalization;

namespace Core.Infraestrutura
{
    public static class DayOfWeekExtensions
    {
        /// <summary>
        /// Responsável por devolver o dia da semana correspondente como string
        /// </summary>
        /// <param name="diaDaSemana">Informe o dia da semana</param>
        /// <returns>Nome do dia da semana</returns>
        /// <exception cref="ArgumentOutOfRangeException">Dia da semana não está dentro de (Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday)</exception>
        public static string ObterDiaDaSemana(this DayOfWeek @this)
        {
            // Casts such as (DayOfWeek)9 would index past DayNames, so they are rejected first.
            if (!Enum.IsDefined(typeof(DayOfWeek), @this))
                throw new ArgumentOutOfRangeException($"{@this} precisa estar definido em {nameof(DayOfWeek)}");
            // The name comes from the current culture, so it is Portuguese only if that culture
            // was set.
            return CultureInfo.CurrentCulture.DateTimeFormat.DayNames[(int)@this];
        }
    }
}
