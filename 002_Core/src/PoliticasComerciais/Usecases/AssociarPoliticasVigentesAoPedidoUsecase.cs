/*
 * Replaces an order's associated policy ids with the ones the gateway reports as currently in
 * force for the order's represented firm.
 */
using Core.PoliticasComerciais.Gateway;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Usecases
{
    public sealed class AssociarPoliticasVigentesAoPedidoUsecase
    {
        private readonly IPoliticaDeDescontosGateway _politicaDeDescontosGateway;
        public AssociarPoliticasVigentesAoPedidoUsecase(IPoliticaDeDescontosGateway politicaDeDescontosGateway)
        {
            _politicaDeDescontosGateway = politicaDeDescontosGateway;
        }

        public void Executar(IPedido pedido)
        {
            var idsDePoliticasVigentes = _politicaDeDescontosGateway.ObterIdsDasPoliticasDeDescontoVigentes(pedido.RepresentadaID);
            // Clearing first empties the old collection itself, so any other holder of that
            // reference also sees it empty before the new one is assigned.
            pedido.PoliticaPedido.Clear();
            pedido.PoliticaPedido = idsDePoliticasVigentes;
        }
    }
}
