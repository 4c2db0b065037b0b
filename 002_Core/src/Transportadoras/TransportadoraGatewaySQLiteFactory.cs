/*
 * Builds the carrier gateway for the company logged into the current session, which must exist
 * when Make runs.
 */
using Core.Infraestrutura.Utils;

namespace Core.Transportadoras
{
    public static class TransportadoraGatewaySQLiteFactory
    {
        public static TransportadoraGatewaySQLite Make()
        {
            return new TransportadoraGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
        }
    }
}
