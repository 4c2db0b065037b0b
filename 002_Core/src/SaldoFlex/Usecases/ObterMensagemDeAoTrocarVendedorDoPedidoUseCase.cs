/*
 * Builds the insufficient-balance message for a seller change. It picks which collaborator's
 * balance to report from the validation result.
 */
using System;
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public static class ObterMensagemDeAoTrocarVendedorDoPedidoUseCase
    {
        /// <summary>
        /// Title shown with the message.
        /// </summary>
        public const string Titulo = "Saldo flex insuficiente";
        
        public static string Executar(Pedido pedido, int vendedorDestinoId, ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado resultado)
        {
            // Destination results report the new seller; origin results report the order's
            // creator.
            switch (resultado)
            {
                case ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.SaldoInsuficienteNoVendedorDeDestino:
                    return ObterMensagemDaValidacao(vendedorDestinoId, pedido.EmpresaID, pedido.RepresentadaID, pedido.TotalSaldoFlex);
                
                case ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.SaldoInsuficienteNoVendedorDeOrigem:
                    return ObterMensagemDaValidacao(pedido.CriadorID, pedido.EmpresaID, pedido.RepresentadaID, pedido.TotalSaldoFlex);

                default:
                    // Valido and any other result give an empty message.
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Overload for callers holding loose values instead of a Pedido.
        /// </summary>
        public static string Executar(int colaboradorId, int vendedorDestinoId, int empresaId, int representadaId, decimal? totalSaldoFlex, ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado resultado)
        {
            switch (resultado)
            {
                case ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.SaldoInsuficienteNoVendedorDeDestino:
                    return ObterMensagemDaValidacao(vendedorDestinoId, empresaId, representadaId, totalSaldoFlex);
                
                case ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.SaldoInsuficienteNoVendedorDeOrigem:
                    return ObterMensagemDaValidacao(colaboradorId, empresaId, representadaId, totalSaldoFlex);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Also throws when that collaborator has no flex account, through the current balance
        /// lookup.
        /// </summary>
        static string ObterMensagemDaValidacao(int colaboradorId, int empresaId, int representadaId, decimal? totalSaldoFlex)
        {
            var colaborador = Colaboradores.ColaboradorService.ObterColaborador(colaboradorId);
            var saldoAtualFormatado = ObterSaldoFlexFormatadoUseCase.Executar(ObterSaldoFlexAtualDoColaboradorUseCase.Executar(empresaId, representadaId, colaboradorId));
            // A missing collaborator leaves the name blank in the text.
            return $"Para alterar este pedido o vendedor {colaborador?.Nome} deve ter {ObterSaldoNecessario(totalSaldoFlex)} de saldo disponível. O saldo atual é de {saldoAtualFormatado}.";
        }

        static string ObterSaldoNecessario(decimal? totalSaldoFlex)
        {
            // Shows the absolute order flex, e.g. -50 reads as 50 needed; null reads as 0.
            return ObterSaldoFlexFormatadoUseCase.Executar(Math.Abs(ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(totalSaldoFlex)));
        }
    }
}
