/*
 * Creates a category gateway bound to the account ID that the caller passes.
 */
namespace Core.Categorias
{
    public static class CategoriaGatewaySQLiteFactory
    {
        public static ICategoriaGateway Make(int contaID)
        {
            return new CategoriaGatewaySQLite(contaID);
        }
    }
}
