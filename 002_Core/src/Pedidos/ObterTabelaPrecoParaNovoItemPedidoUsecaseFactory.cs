/*
 * Builds the use case that picks a price table for a new item in one order, from an account-scoped
 * table gateway and a table-listing use case scoped by account and collaborator.
 */
using Core.TabelasDePreco;

namespace Core.Pedidos
{
    public static class ObterTabelaPrecoParaNovoItemPedidoUsecaseFactory
    {
        public static ObterTabelaPrecoParaNovoItemPedidoUsecase Make(int contaID, int colaboradorID, Pedido pedido)
        {
            return new ObterTabelaPrecoParaNovoItemPedidoUsecase(TabelaPrecoSQLiteGatewayFactory.Make(contaID), ListarTabelaDePrecoParaEditarItemPedidoUsecaseFactory.Make(contaID, colaboradorID), pedido);
        }
    }
}
