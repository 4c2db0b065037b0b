/*
 * Creates a TabelaDePreco filter with a SQLite price-table gateway for the company in the current
 * session, so a logged-in company is required.
 */
using Core.Infraestrutura.Utils;
using Core.TabelasDePreco;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class TabelaDePrecoFactory
    {
        static public TabelaDePreco Make(HashSet<int> ids, int representadaId)
        {
            var gateway = TabelaPrecoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            return new TabelaDePreco(ids, representadaId, gateway);
        }
    }
}
