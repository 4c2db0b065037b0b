/*
 * Builds a new NovaEdicaoPedidoViewModel on each Make call and passes it its eight dependencies by
 * name. The gateways and use cases come from their own static factories, mostly SQLite-backed,
 * while TipoPedidoGatewaySQLite is created directly with new. Callers that want the view model
 * with all its dependencies wired go through Make instead of calling the constructor.
 */
#nullable enable

using Core.Colaboradores;
using Core.Empresas.UseCases;
using Core.Pedidos.TiposDePedido;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.Representadas;
using Core.Transportadoras;

namespace Core.Pedidos.NovaEdicaoPedido
{
    public static class NovaEdicaoPedidoViewModelFactory
    {
        public static NovaEdicaoPedidoViewModel Make()
        {
            return new NovaEdicaoPedidoViewModel(
                colaboradorGateway: ColaboradorGatewaySQLiteFactory.Make(),
                possuiRepresentadaUseCase: PossuiRepresentadaUseCaseFactory.Make(),
                obterCondicoesDePagamentoUsecase: NovoObterCondicoesDePagamentoUsecaseFactory.Make(),
                verificarValorMinimoCondicaoDePagamentoUsecase: VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(),
                representadaGateway: RepresentadaGatewaySQLiteFactory.Make(),
                possuiPermissaoTipoPedidoUseCase: PossuiPermissaoTipoPedidoUseCaseFactory.Make(),
                tipoPedidoGateway: new TipoPedidoGatewaySQLite(),
                transportadoraGateway: TransportadoraGatewaySQLiteFactory.Make()
            );
        }
    }
}
