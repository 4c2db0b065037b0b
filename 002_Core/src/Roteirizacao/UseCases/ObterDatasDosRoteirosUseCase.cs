/*
 * Turns roteiros into the concrete dates they occur inside a window. Each roteiro's Recorrencia is
 * fetched through the gateway and expanded from the roteiro's own start up to dataFim. Dates
 * before dataInicio are then dropped. The result maps each Roteiro instance to its list, which may
 * be empty.
 */
using Core.Roteirizacao.Gateways;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Roteirizacao.UseCases
{
    public class ObterDatasDosRoteirosUseCase
    {
        private readonly ICron _cron;
        private readonly IRecorrenciaGateway _recorrenciaGateway;

        public ObterDatasDosRoteirosUseCase(ICron cron, IRecorrenciaGateway recorrenciaGateway)
        {
            _cron = cron;
            _recorrenciaGateway = recorrenciaGateway;
        }

        public Dictionary<Roteiro, List<DateTime>> Executar(List<Roteiro> roteiros, DateTime dataInicio, DateTime dataFim)
        {
            // A null list yields null rather than an empty dictionary.
            if (roteiros == null) return null;

            Dictionary<Roteiro, List<DateTime>> datasDosRoteiros = new Dictionary<Roteiro, List<DateTime>>();

            foreach (Roteiro roteiro in roteiros)
            {
                // Roteiros starting after the window, or whose recurrence is missing, are left out
                // of the result entirely.
                if (roteiro.DataInicio > dataFim) continue;

                Recorrencia recorrencia = _recorrenciaGateway.ObterPorId(roteiro.RecorrenciaId);

                if (recorrencia == null) continue;

                // Expansion starts at the roteiro's start, not the window's. Example: a daily cron
                // with a start on day 1 and a window of days 5 to 7 yields days 1 through 7, and
                // the filter keeps days 5, 6 and 7.
                List<DateTime> datas = ObterDatasPorPeriodo(dataFim, roteiro, recorrencia)
                    .Where(d => d >= dataInicio)
                    .ToList();

                // Dictionary.Add throws ArgumentException if an equal roteiro key is already
                // present.
                datasDosRoteiros.Add(roteiro, datas);
            }

            return datasDosRoteiros;
        }

        private IEnumerable<DateTime> ObterDatasPorPeriodo(DateTime dataFim, Roteiro roteiro, Recorrencia recorrencia)
        {
            // An empty cron gives just the start date, which the caller still filters against
            // dataInicio.
            if (recorrencia.Cron == string.Empty) return new DateTime[] { roteiro.DataInicio };

            // SpecifyKind only relabels the values as UTC without converting them, because Cronos
            // requires UTC inputs.
            return _cron.ObterDatasDoPeriodo(DateTime.SpecifyKind(roteiro.DataInicio, DateTimeKind.Utc),
                                             DateTime.SpecifyKind(dataFim, DateTimeKind.Utc),
                                             recorrencia.Cron);
        }
    }
}
