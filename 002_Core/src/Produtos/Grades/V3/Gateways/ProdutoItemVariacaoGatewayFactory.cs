/*
 * Returns a new ProdutoItemVariacaoGatewaySQLite as the IProdutoItemVariacaoGateway; it holds no
 * state.
 */
namespace Core.Produtos.Grades.V3.Gateways
{
    public static class ProdutoItemVariacaoGatewayFactory
    {
        public static IProdutoItemVariacaoGateway Make()
        {
            return new ProdutoItemVariacaoGatewaySQLite();
        }
    }
}
