/*
 * Checks whether editing a generated order keeps its creator's flex at or above zero. It compares
 * the order being edited with its saved copy, and reports the amount missing when it fails.
 */
using System;
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public static class ValidarSaldoFlexDoVendedorParaOPedidoUseCase
    {
        /// <summary>
        /// Valido, plus the absolute flex shortfall when not valid; valid results carry 0.
        /// </summary>
        public class Resultado
        {
            public Resultado(bool valido, decimal saldoFlexNecessario)
            {
                Valido = valido;
                SaldoFlexNecessario = saldoFlexNecessario;
            }

            public bool Valido { get; }
            public decimal SaldoFlexNecessario { get; }
        }
        
        public static Resultado Executar(IPedido pedido)
        {
            if (!PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido))
            {
                return new Resultado(true, 0);
            }
            
            if (!pedido.Gerado)
            {
                return new Resultado(true, 0);
            }

            // Throws when the creator has no account, but only after access passed, which already
            // requires one.
            var saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID);
            var saldoFlexDoPedidoEmAndamento = ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido);
            var saldoFlexDoPedidoSalvo = ObterSaldoFlexDoPedidoSalvo(pedido.ID);

            // Edits that keep or raise the order's flex never fail.
            if (saldoFlexDoPedidoEmAndamento >= saldoFlexDoPedidoSalvo)
            {
                return new Resultado(true, 0);
            }

            // Only the drop is charged: saved -10 and edited -30 give -20.
            var totalSaldoFlexDoPedido = saldoFlexDoPedidoEmAndamento - saldoFlexDoPedidoSalvo;
            if (saldoAtual + totalSaldoFlexDoPedido >= 0)
            {
                return new Resultado(true, 0);
            }

            // E.g. current 15 with a drop of -20 ends at -5, so invalid with 20 required.
            return new Resultado(false, Math.Abs(totalSaldoFlexDoPedido));
        }
        
        private static decimal ObterSaldoFlexDoPedidoSalvo(int pedidoId)
        {
            // Reloads the order from storage to get the flex as last saved.
            var pedidoSalvo = PedidoService.ObterPedido(pedidoId);

            return ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedidoSalvo);
        }
    }
}
