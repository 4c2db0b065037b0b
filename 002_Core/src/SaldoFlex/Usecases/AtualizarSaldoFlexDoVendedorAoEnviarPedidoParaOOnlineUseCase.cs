/*
 * When a generated order is sent, adds its flex to the creator's stored account balance. Access
 * and the account update come from injected collaborators.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public class AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCase
    {
        private readonly PossuiAcessoAoSaldoFlexUseCase _possuiAcessoAoSaldoFlexUsecase;
        private readonly ContaCorrenteGateway _contaCorrenteGateway;

        public AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCase(PossuiAcessoAoSaldoFlexUseCase possuiAcessoAoSaldoFlexUsecase, ContaCorrenteGateway contaCorrenteGateway)
        {
            _possuiAcessoAoSaldoFlexUsecase = possuiAcessoAoSaldoFlexUsecase;
            _contaCorrenteGateway = contaCorrenteGateway;
        }

        public void Executar(Pedido pedidoEnviado)
        {
            // No access (no account, inactive account or plan without flex) skips the update.
            if (!_possuiAcessoAoSaldoFlexUsecase.Executar(pedidoEnviado))
            {
                return;
            }
            
            // Orders not generated never move the stored balance.
            if (!pedidoEnviado.Gerado)
            {
                return;
            }
            
            var saldo = ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedidoEnviado);

            // A negative order flex debits the account, e.g. -25 on 100 leaves 75.
            _contaCorrenteGateway.IncrementarSaldo(
                pedidoEnviado.EmpresaID,
                pedidoEnviado.RepresentadaID,
                pedidoEnviado.CriadorID,
                saldo);
        }
    }
}
