/*
 * Checks a change of seller on a generated order. A credit order is checked against the original
 * seller, and a debit order against the new seller; other cases pass.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public static class ValidarSaldoFlexNaTrocaDeVendedorUseCase
    {
        public enum Resultado
        {
            Valido,
            SaldoInsuficienteNoVendedorDeDestino,
            SaldoInsuficienteNoVendedorDeOrigem
        }

        public static Resultado Executar(int pedidoId, int colaboradorDeDestinoId)
        {
            var pedido = PedidoService.ObterPedidoOuNulo(pedidoId);

            // Missing, ungenerated or same-seller orders never fail.
            if (pedido == null)
            {
                return Resultado.Valido;
            }

            if (!pedido.Gerado)
            {
                return Resultado.Valido;
            }

            if (pedido.CriadorID == colaboradorDeDestinoId)
            {
                return Resultado.Valido;
            }

            var saldoDoPedido = ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido.TotalSaldoFlex);
            // Zero order flex is Neutro and passes through the default branch.
            var estado = ObterEstadoDoSaldoPrevistoUsecase.Executar(saldoDoPedido);

            switch (estado)
            {
                case EstadoSaldoFlex.Credito:
                    return ValidarSaldoDoVendedorDeOrigem(pedido, saldoDoPedido);
                case EstadoSaldoFlex.Debito:
                    return ValidarSaldoDoVendedorDeDestino(pedido, saldoDoPedido, colaboradorDeDestinoId);
                default:
                    return Resultado.Valido;
            }
        }

        /// <summary>
        /// Origin check: the creator must afford losing the credit, e.g. current 30 minus credit 50
        /// is -20, insufficient.
        /// </summary>
        private static Resultado ValidarSaldoDoVendedorDeOrigem(Pedido pedido, decimal saldoDoPedido)
        {
            // Without access for the creator, the move is allowed.
            if (!PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido))
            {
                return Resultado.Valido;
            }

            var saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID);

            if (saldoAtual - saldoDoPedido >= 0)
            {
                return Resultado.Valido;
            }

            return Resultado.SaldoInsuficienteNoVendedorDeOrigem;
        }

        /// <summary>
        /// Destination check: the new seller must absorb the debit, e.g. current 30 plus -50 is
        /// -20, insufficient.
        /// </summary>
        private static Resultado ValidarSaldoDoVendedorDeDestino(Pedido pedido, decimal saldoDoPedido, int colaboradorDeDestinoId)
        {
            // Access is checked for the destination collaborator, not the creator.
            if (!PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido.EmpresaID, pedido.RepresentadaID, colaboradorDeDestinoId))
            {
                return Resultado.Valido;
            }

            var saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, colaboradorDeDestinoId);

            if (saldoAtual + saldoDoPedido >= 0)
            {
                return Resultado.Valido;
            }

            return Resultado.SaldoInsuficienteNoVendedorDeDestino;
        }
    }
}
