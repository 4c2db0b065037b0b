/*
 * Builds the access use case with a category gateway and a link gateway, both scoped to the
 * company logged into the current session.
 */
using Core.Infraestrutura.Utils;


namespace Core.Categorias
{
    public class ObterCategoriasQueOClientePossuiAcessoUsecaseFactory
    {
        public static ObterCategoriasQueOClientePossuiAcessoUsecase Make()
        {
            return new ObterCategoriasQueOClientePossuiAcessoUsecase(CategoriaGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID), CategoriaClienteGatewaySQLiteFactory.Make());
        }
    }
}
