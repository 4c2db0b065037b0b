/*
 * Builds the team gateway for the collaborator in Sessao.sessao at the moment Make runs.
 */
using Core.Infraestrutura.Utils;

namespace Core.Colaboradores.Equipes
{
    public static class EquipeGatewaySQLiteFactory
    {
        public static EquipeGatewaySQLite Make()
        {
            return new EquipeGatewaySQLite(
                ColaboradorGatewaySQLiteFactory.Make(),
                Sessao.sessao.ColaboradorId);
        }
    }
}
