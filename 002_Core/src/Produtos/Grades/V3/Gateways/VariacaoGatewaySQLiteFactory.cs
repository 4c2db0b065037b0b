/*
 * Builds a VariacaoGatewaySQLite tied to the given empresa and representada ids.
 */
namespace Core.Produtos.Grades.V3.Gateways
{
    public static class VariacaoGatewaySQLiteFactory
    {
        public static IVariacaoGateway Make(int empresaId, int representadaId)
        {
            return new VariacaoGatewaySQLite(empresaId, representadaId);
        }
    }
}
