/*
 * Builds a gateway bound to the account of the logged session, so Sessao.sessao.EmpresaLogada must
 * be set before Make is called.
 */
using Core.Infraestrutura.Utils;

namespace Core.Colaboradores
{
    public static class ColaboradorGatewaySQLiteFactory
    {
        public static ColaboradorGatewaySQLite Make() => new ColaboradorGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
    }
}
