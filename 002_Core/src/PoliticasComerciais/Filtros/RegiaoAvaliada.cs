/*
 * Holds a region verdict that is never suggestible, and presents the region names exactly as they
 * were passed to the filter, under the key "nomes".
 */
using System.Collections.Generic;
using static Core.PoliticasComerciais.Filtros.RegiaoAvaliada;

namespace Core.PoliticasComerciais.Filtros
{
    public class RegiaoAvaliada : FiltroAvaliado
    {
        public delegate string ObterNomeDoEstadoPelaSigla(string sigla);
        public const string Nomes = "nomes";

        readonly IEnumerable<string> _regioes;
             
        public RegiaoAvaliada(Filtro filtro, bool satisfeito,IEnumerable<string> regioes) : base(filtro, satisfeito, false)
        {
            _regioes = regioes;
            Sugerivel = false;
        }      

        public override IDictionary<string, object> Apresentar()
        {
            // The names are returned as the same collection instance, not a copy.
            return new Dictionary<string, object>
            {
                { Nomes, _regioes }
            };
        }
    }
}
