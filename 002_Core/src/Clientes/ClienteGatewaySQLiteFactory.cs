/*
 * Builds a ClienteGatewaySQLite wired with new collaborator and team gateways from their own
 * factories.
 */
using Core.Colaboradores;
using Core.Colaboradores.Equipes;

namespace Core.Clientes
{
    public static class ClienteGatewaySQLiteFactory
    {
        public static ClienteGatewaySQLite Make()
        {
            return new ClienteGatewaySQLite(ColaboradorGatewaySQLiteFactory.Make(), EquipeGatewaySQLiteFactory.Make());
        }
    }
}
