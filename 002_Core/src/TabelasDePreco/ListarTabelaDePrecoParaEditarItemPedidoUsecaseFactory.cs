/*
 * Wires the edit-item use case to SQLite gateways scoped to one account. The collaborator ID
 * reaches only the restriction gateway, and the table gateway is created directly rather than
 * through its factory.
 */
using Core.Clientes;
using Core.Colaboradores;

namespace Core.TabelasDePreco
{
    public static class ListarTabelaDePrecoParaEditarItemPedidoUsecaseFactory
    {
        public static IListarTabelaDePrecoParaEditarItemPedidoUsecase Make(int contaID, int colaboradorID)
        {
            var gatewayClienteTabelaPreco = ClienteTabelaPrecoSQLiteGatewayFactory.Make(contaID);
            var gatewayColaboradorTabelaPreco = ColaboradorTabelaPrecoSQLiteGatewayFactory.Make(contaID, colaboradorID);
            var gatewayTabelaPreco = new TabelaPrecoGatewaySQLite(contaID);

            return new ListarTabelaDePrecoParaEditarItemPedidoUsecase(gatewayClienteTabelaPreco, gatewayColaboradorTabelaPreco, gatewayTabelaPreco);
        }
    }
}
