/*
 * Loads recurrences by ID through the generic SQLite gateway. The factory returns a new
 * RecorrenciaGatewaySQLite on each call, and ObterPorId only forwards to the base ObterPorID.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Roteirizacao.Gateways
{
    public class RecorrenciaGatewayFactory
    {
        public static IRecorrenciaGateway Make()
        {
            return new RecorrenciaGatewaySQLite();
        }
    }

    public class RecorrenciaGatewaySQLite : Gateway<Recorrencia>, IRecorrenciaGateway
    {
        public Recorrencia ObterPorId(int recorrenciaId)
        {
            return ObterPorID(recorrenciaId);
        }
    }
}
