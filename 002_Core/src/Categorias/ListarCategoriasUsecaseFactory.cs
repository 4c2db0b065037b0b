/*
 * Wires the listing use case to the session-scoped access use case and to a category gateway for
 * the given account.
 */
namespace Core.Categorias
{
    public static class ListarCategoriasUsecaseFactory
    {
        public static ListarCategoriasUsecase Make(int contaID)
        {
            return new ListarCategoriasUsecase(ObterCategoriasQueOClientePossuiAcessoUsecaseFactory.Make(), new CategoriaGatewaySQLite(contaID));
        }
    }
}
