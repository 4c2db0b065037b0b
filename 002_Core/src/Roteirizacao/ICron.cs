/*
 * Contract expanding a cron expression into the dates it hits between two bounds.
 */
using System;
using System.Collections.Generic;

namespace Core.Roteirizacao
{
    public interface ICron
    {
        IEnumerable<DateTime> ObterDatasDoPeriodo(DateTime inicio, DateTime final, string expressaoCron);
    }
}
