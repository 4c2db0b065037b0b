/*
 * Creates the product price-table use case for an account, passing the collaborator's ID to the
 * restriction gateway. A null collaborator throws when its ID is read.
 */
using Core.Colaboradores;
using Core.Produtos;

namespace Core.TabelasDePreco
{
    public static class ListarTabelasDePrecoParaProdutosUsecaseFactory
    {
        public static ListarTabelasDePrecoParaProdutosUsecase Make(int contaID, IColaborador colaborador)
        {
            var gatewayColaboradorTabela = ColaboradorTabelaPrecoSQLiteGatewayFactory.Make(contaID, colaborador.ID);
            var gatewayTabela = new TabelaPrecoGatewaySQLite(contaID);

            return new ListarTabelasDePrecoParaProdutosUsecase(gatewayColaboradorTabela, gatewayTabela);
        }
    }
}
