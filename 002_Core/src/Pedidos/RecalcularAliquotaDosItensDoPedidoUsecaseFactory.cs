/*
 * Wires RecalcularAliquotaDosItensDoPedidoUsecase to the account's SQLite order and item gateways
 * and to the ST use case. The freight calculator is created without the account id.
 */
using Core.Impostos;
using Core.Pedidos.Calculos;

namespace Core.Pedidos
{
    public static class RecalcularAliquotaDosItensDoPedidoUsecaseFactory
    {
        public static RecalcularAliquotaDosItensDoPedidoUsecase Make(int contaID)
        {
            return new RecalcularAliquotaDosItensDoPedidoUsecase(
                                PedidoGatewaySQLiteFactory.Make(contaID).ObterPorId,
                                ObterValorFreteUnitarioDosItens.Make().Executar,
                                CalcularAliquotaDeSTUsecaseFactory.Make(contaID).Executar,
                                ItemPedidoGatewaySQLiteFactory.Make(contaID).Salvar);
        }
    }
}
