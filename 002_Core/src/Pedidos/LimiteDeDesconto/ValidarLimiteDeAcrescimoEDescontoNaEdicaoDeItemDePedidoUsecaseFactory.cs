/*
 * Creates the item-editing validator from the SQLite collaborator gateway, the caller's presenter,
 * and the limit validator and plan check built for contaID.
 */
using Core.Colaboradores;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecaseFactory
    {
        public static ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase Make(int contaID, IValidarLimiteDeAcrescimoEDescontoPresenter presenter)
        {
            return new ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase(RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                presenter,
                ValidarLimiteDeAcrescimoEDescontoUsecaseFactory.Make(contaID),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaID));
        }
    }
}
