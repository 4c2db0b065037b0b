/*
 * Assembles the surcharge and discount check from an SQLite-backed colaborador and representada
 * gateway, the limit validation and permission usecases built for the given account id, and the
 * caller's presenter.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecaseFactory
    {
        public static ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase Make(int contaID, ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter presenter)
        {
            return new ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase(
                Colaboradores.RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                ValidarLimiteDeAcrescimoEDescontoUsecaseFactory.Make(contaID),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaID),
                presenter);
        }
    }
}
