/*
 * Holds the outcome of a payment-condition filter check. It presents the names of the payment
 * conditions it was built with under the key "nomes", and it is marked suggestible exactly when
 * the check failed.
 */
using System.Collections.Generic;
using System.Linq;
using Core.CondicoesDePagamento;

namespace Core.PoliticasComerciais.Filtros
{
    public class CondicaoDePagamentoAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<int> _ids;
        private readonly int _representadaId;
        private readonly IEnumerable<ICondicaoPagamento> _condicaoPagamentos;

        public CondicaoDePagamentoAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids, int representadaId,
            IEnumerable<ICondicaoPagamento> condicaoPagamentos) : base(filtro, satisfeito)
        {
            _ids = ids;
            _representadaId = representadaId;
            _condicaoPagamentos = condicaoPagamentos;
            // Suggestibility is set once here from the check result. DefinirSugestao is not
            // overridden, so the base no-op leaves this value unchanged.
            Sugerivel = !satisfeito;
        }

        /// <summary>
        /// Select is deferred, so each Nome is read from the stored sequence when the caller
        /// enumerates the value, not when Apresentar runs.
        /// </summary>
        public override IDictionary<string, object> Apresentar() =>
            new Dictionary<string, object>
                {
                    {
                        Nomes,
                        _condicaoPagamentos.Select(condicaoDePagamento => condicaoDePagamento.Nome)
                    }
                }
                .ToDictionary(s => s.Key, s => s.Value);
    }
}
