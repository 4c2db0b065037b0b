/*
 * Builds the batch discount use case for one account. It wires an SQLite order gateway, a new
 * SQLite discount policy gateway and the policy update-and-validate step, and the same contaId
 * feeds both the order gateway and that step.
 */
using Core.PoliticasComerciais.Usecases;
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais.Factories
{
    public class AplicarDescontoEmLoteFactory
    {
        public static AplicarDescontoEmLote Make(int contaId)
        {
            return new AplicarDescontoEmLote
            (
                pedidoGateway: PedidoGatewaySQLiteFactory.Make(contaId),
                politicaDeDescontosGateway: new PoliticaDeDescontosGatewaySQLite(),
                atualizarPoliticasDeDescontoEValidarPedido: AtualizarPoliticasDeDescontoEValidarPedidoFactory.Make(contaId)
            );
        }
    }
}
