using System.Linq;
using Core.CasasDecimais;

namespace Core.Pedidos.Calculos
{
    public static class ObterTotalSaldoFlexNoPedidoUseCase
    {
        /// <summary>
        /// Sum of the items' TotalSaldoFlex (a missing value counts as 0), rounded as
        /// TotalSaldoFlex. The item values are filled by ObterTotalSaldoFlexNoItem, see
        /// AtribuirValorSaldoFlexNosItemsEPedidoUseCase.
        /// </summary>
        public static decimal Executar(IPedido pedido)
        {
            var total = pedido.Itens.Sum(item => item.TotalSaldoFlex.GetValueOrDefault());
            return ArredondarCampo.Executar(CamposEnum.TotalSaldoFlex, total);
        }
    }
}
