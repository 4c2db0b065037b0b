/*
 * Holds a price-table verdict that is never suggestible, and presents the names of the tables
 * loaded by the filter under the key "nomes".
 */
using System.Collections.Generic;
using System.Linq;
using static Core.PoliticasComerciais.Filtros.TabelaDePrecoAvaliada;
using Core.TabelasDePreco;


namespace Core.PoliticasComerciais.Filtros
{
    public class TabelaDePrecoAvaliada : FiltroAvaliado
    {
        public const string Nomes = "nomes";

        readonly HashSet<int> _ids;
        int _representadaId;
        readonly List<ITabelaPreco> _tabelaPreco;

        public TabelaDePrecoAvaliada(Filtro filtro, bool satisfeito, int representadaId, HashSet<int> ids,
                                     List<ITabelaPreco> tabelaPreco) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _representadaId = representadaId;
            _tabelaPreco = tabelaPreco;
            Sugerivel = false;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object>
            {
                { Nomes, _tabelaPreco.Select(t => t.Nome) }
            };
        }
    }
}
