/*
 * Wires ValidarDescontosEAcrescimosEmLoteUseCase with the flex-balance and minimum-value
 * presenters the caller supplies. It adds freshly created profitability and add/replace
 * presenters, the latter built on a new alert view. Each call to Make builds new instances.
 */
using Core.CondicoesDePagamento;
using Core.Infraestrutura.UI;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Rentabilidade;
using Core.SaldoFlex.UI.Presenters;

namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
    public static class ValidarDescontosEAcrescimosEmLoteFactory
    {
        public static ValidarDescontosEAcrescimosEmLoteUseCase Make(ISaldoFlexInsuficientePresenter saldoFlexInsuficientePresenter, IModalValorMinimoPresenter modalValorMinimo)
        {
            return new ValidarDescontosEAcrescimosEmLoteUseCase(saldoFlexInsuficientePresenter,
                new ValidarRentabilidadeRuimNosItensDoPedidoPresenterShared(), new ValidarValorMinimoPresenterShared(modalValorMinimo),
                new ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter(AlertViewFactory.Make()));
        }
    }
}
