/*
 * Builds a payment-condition filter from parsed ids and the represented-company id. It pairs the
 * filter with an SQLite gateway for the company logged into the current session.
 */
using System.Collections.Generic;
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Utils;


namespace Core.PoliticasComerciais.Filtros
{
    public class CondicaoDePagamentoFactory
    {
        public static CondicaoDePagamento Make(HashSet<int> ids, int representadaId)
        {
            // Reads the global session, so Make needs a logged-in company before it is called.
            var gateway = CondicaoPagamentoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            return new CondicaoDePagamento(ids, representadaId, gateway);
        }
    }
}
