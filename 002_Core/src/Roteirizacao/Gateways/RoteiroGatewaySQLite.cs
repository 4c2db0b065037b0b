using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;
using SQLite;

namespace Core.Roteirizacao.Gateways
{
    public partial class RoteiroGatewaySQLite
    {
        private static TableQuery<Roteiro> FiltrarPorResponsavel(TableQuery<Roteiro> query, List<int> colaboradoresIds)
        {
            // Null or empty means "no staff filter": every route of the query is kept, as the
            // agenda filter asks for all active routes with an empty list.
            if (colaboradoresIds == null || colaboradoresIds.None()) return query;
            // The list's values are carried into the SQL IN clause.
            return query.Where(r => colaboradoresIds.Contains(r.ColaboradorId));
        }
    }
}
