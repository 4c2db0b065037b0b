/*
 * Takes the account first, then the staff member, and passes them to the gateway constructor in
 * the opposite order it expects.
 */
namespace Core.Colaboradores
{
    public static class ColaboradorTabelaPrecoSQLiteGatewayFactory
    {
        public static IColaboradorTabelaPrecoGateway Make(int contaID, int colaboradorID)
        {
            return new ColaboradorTabelaPrecoSQLiteGateway(colaboradorID, contaID);
        }
    }
}
