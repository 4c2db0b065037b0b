/*
 * Selects, from the rules evaluated for an order's items, those worth suggesting to the user.
 * ObterRegrasSugeriveis chains three LINQ filters. The first keeps rules whose filter was not
 * satisfied. The second keeps rules whose DescontoMaximo beats the largest discount already
 * applied in the same policy. The third keeps rules whose filter reports Sugerivel after
 * DefinirSugestao runs. Only the per-policy maximum dictionary is built at call time; the filters
 * themselves run when the result is enumerated.
 */
using Core.Infraestrutura;
using Core.PoliticasComerciais.Filtros;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public static class CalculadoraDeSugestoes
    {
        public static IEnumerable<RegraAvaliada> ObterRegrasSugeriveis(
            IEnumerable<IRegraItemPedido> regrasAplicadas,
            IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            var regrasSugeriveis = FiltrarRegrasNaoSatisfeitas(regrasAvaliadas);
            // The per-policy maximum is computed here, immediately, from regrasAplicadas, while
            // the Where filters stay deferred.
            regrasSugeriveis = FiltrarRegrasComDescontoMaiorDoQueODescontoJaAplicadoNaPolitica(regrasAplicadas, regrasSugeriveis);
            // Runs last, so DefinirSugestao is called only on rules that passed the two earlier
            // filters; it is called again each time the returned sequence is enumerated.
            regrasSugeriveis = FiltrarRegrasComFiltrosSugeriveis(regrasSugeriveis);
            return regrasSugeriveis;
        }

        private static IEnumerable<RegraAvaliada> FiltrarRegrasNaoSatisfeitas(IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            return regrasAvaliadas.Where(regraAvaliada => !regraAvaliada.FiltroAvaliado.Satisfeito);
        }

        private static IEnumerable<RegraAvaliada> FiltrarRegrasComDescontoMaiorDoQueODescontoJaAplicadoNaPolitica(
            IEnumerable<IRegraItemPedido> regrasAplicadas,
            IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            var descontoMaximoPorPolitica = ObterDescontoMaximoAplicadoPorPolitica(regrasAplicadas);
            return regrasAvaliadas.Where(regraAvaliada => DescontoDaRegraEhMaiorDoQueODescontoJaAplicadoNaPolitica(descontoMaximoPorPolitica, regraAvaliada));
        }

        private static Dictionary<int, decimal> ObterDescontoMaximoAplicadoPorPolitica(IEnumerable<IRegraItemPedido> regrasAplicadas)
        {
            var descontoMaximoPorPolitica = new Dictionary<int, decimal>();
            foreach (var regraItemPedido in regrasAplicadas)
            {
                // A null entry or a null Regra yields a null id, and the entry is skipped instead
                // of throwing.
                var politicaId = regraItemPedido?.Regra?.PoliticaId;
                if (politicaId == null)
                    continue;

                var descontoMaximoDaPolitica = ObterDescontoMaximoDaPolitica(descontoMaximoPorPolitica, politicaId.Value);
                // Comparison starts from zero for an unseen policy, so an applied discount of zero
                // or below never creates an entry. Example: policy 7 with applied discounts 3 then
                // 5 ends as {7: 5}.
                if (regraItemPedido.Desconto > descontoMaximoDaPolitica)
                    descontoMaximoPorPolitica[politicaId.Value] = regraItemPedido.Desconto;
            }
            return descontoMaximoPorPolitica;
        }

        private static decimal ObterDescontoMaximoDaPolitica(IReadOnlyDictionary<int, decimal> descontoMaximoPorPolitica, int politicaId)
        {
            // A policy with no recorded discount counts as zero.
            if (!descontoMaximoPorPolitica.ContainsKey(politicaId))
                return decimal.Zero;

            return descontoMaximoPorPolitica[politicaId];
        }

        private static bool DescontoDaRegraEhMaiorDoQueODescontoJaAplicadoNaPolitica(
            IReadOnlyDictionary<int, decimal> descontoMaximoPorPolitica,
            RegraAvaliada regraAvaliada)
        {
            // The test is strictly greater. With {7: 5}, a rule of policy 7 with DescontoMaximo 5
            // is dropped and one with 6 is kept. A rule of a policy with no applied rule needs a
            // DescontoMaximo above 0.
            return regraAvaliada.Regra.DescontoMaximo > ObterDescontoMaximoDaPolitica(descontoMaximoPorPolitica, regraAvaliada.Regra.PoliticaId);
        }

        private static IEnumerable<RegraAvaliada> FiltrarRegrasComFiltrosSugeriveis(IEnumerable<RegraAvaliada> regrasAvaliadas)
        {            
            return regrasAvaliadas.Where(regraAvaliada =>
            {
                var filtroAvaliado = regraAvaliada.FiltroAvaliado;
                // Mutates the evaluated filter for this rule's item before Sugerivel is read, so
                // the flag reflects that item.
                filtroAvaliado.DefinirSugestao(regraAvaliada.ItemPedido);
                return filtroAvaliado.Sugerivel;
            });
        }
    }
}
