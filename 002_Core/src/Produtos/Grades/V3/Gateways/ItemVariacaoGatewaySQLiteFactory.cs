/*
 * Returns a new ItemVariacaoGatewaySQLite as the IItemVariacaoGateway; it keeps no state.
 */
namespace Core.Produtos.Grades.V3.Gateways
{
    public static class ItemVariacaoGatewaySQLiteFactory
    {
        public static IItemVariacaoGateway Make()
        {
            return new ItemVariacaoGatewaySQLite();
        }
    }
}
