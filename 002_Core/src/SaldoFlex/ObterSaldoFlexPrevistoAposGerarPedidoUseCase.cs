/*
 * Projects the balance after an order is generated: current balance plus the order's total flex.
 */
using System;
using Core.Pedidos;
using Core.Pedidos.Modelo;

namespace Core.SaldoFlex
{
    public static class ObterSaldoFlexPrevistoAposGerarPedidoUseCase
    {
        [Obsolete("Utilizar Executar(ModeloPedido pedido)")]
        public static decimal Executar(IPedido pedido)
        {
            return ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID) + pedido.TotalSaldoFlex.GetValueOrDefault();
        }

        /// <summary>
        /// Same sum for the model type, where TotalSaldoFlex is not nullable; e.g. 80 + (-30) = 50.
        /// </summary>
        public static decimal Executar(ModeloPedido pedido)
        {
            return ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaId, pedido.Representada.Id, pedido.CriadorId) + pedido.TotalSaldoFlex;
        }
    }
}
