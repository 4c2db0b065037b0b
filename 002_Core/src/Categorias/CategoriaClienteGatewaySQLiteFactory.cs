/*
 * Builds the link gateway for the company logged into the session, which is read again on each
 * call.
 */
using Core.Infraestrutura.Utils;


namespace Core.Categorias
{
    public static class CategoriaClienteGatewaySQLiteFactory
    {
        public static ICategoriaClienteGateway Make()
        {
            return new CategoriaClienteGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
        }
    }
}
