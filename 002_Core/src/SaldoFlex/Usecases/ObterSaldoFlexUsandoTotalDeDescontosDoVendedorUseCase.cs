/*
 * Reads an order's or item's TotalSaldoFlex as a plain decimal.
 */
using System;
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    [Obsolete("Usar a propriedade TotalSaldoFlex diretamente do Pedido e do ItemPedido")]
    public static class ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase
    {
        /// <summary>
        /// Null becomes 0; other values pass through unchanged.
        /// </summary>
        public static decimal Executar(decimal? totalSaldoFlex)
        {
            return totalSaldoFlex.GetValueOrDefault();
        }

        public static decimal Executar(IItemPedido itemPedido)
        {
            return Executar(itemPedido.TotalSaldoFlex);
        }

        public static decimal Executar(IPedido pedido)
        {
            return Executar(pedido.TotalSaldoFlex);
        }
    }
}
