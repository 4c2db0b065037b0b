/*
 * Wires the order-wide acréscimo/desconto validator. The limit validator, plan check and item
 * gateway are built for contaID, and the collaborator gateway comes from its SQLite factory. The
 * caller supplies the presenter that collects the results.
 */
using Core.Colaboradores;
using Core.Pedidos.Calculos.Descontos;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecaseFactory
    {
        public static ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase Make(int contaID, ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter presenter)
        {
            return new ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase(
                ValidarLimiteDeAcrescimoEDescontoUsecaseFactory.Make(contaID),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaID),
                presenter,
                RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                ItemPedidoGatewaySQLiteFactory.Make(contaID));
        }
    }
}
