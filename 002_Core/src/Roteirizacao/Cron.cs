/*
 * Expands a cron expression into the dates it fires between two instants, returning an empty
 * sequence when the expression is null or blank.
 */
using Cronos;
using System;
using System.Collections.Generic;

namespace Core.Roteirizacao
{
    public class Cron : ICron
    {
        public IEnumerable<DateTime> ObterDatasDoPeriodo(DateTime inicio, DateTime final, string expressaoCron)
        {
            if (string.IsNullOrWhiteSpace(expressaoCron)) return Array.Empty<DateTime>();

            CronExpression expressao = CronExpression.Parse(expressaoCron);
            // Both flags make the start and the end inclusive, so an instant equal to either bound
            // is returned.
            return expressao.GetOccurrences(inicio, final, true, true);
        }
    }
}
