/*
 * Computes a collaborator's current flex balance as the stored account balance plus the flex of
 * their orders not yet synchronized.
 */
using Core.Pedidos;
using Core.Pedidos.Modelo;

namespace Core.SaldoFlex
{
    public static class ObterSaldoFlexAtualDoColaboradorUseCase
    {
        public static decimal Executar(int empresaID, int representadaID, int colaboradorID)
        {
            var contaCorrente = ContaCorrenteGateway.Make().ObterContaCorrenteDoColaborador(empresaID, representadaID, colaboradorID);
            // Also reached for accounts flagged Excluido, since the lookup filters them out.
            if(contaCorrente == null)
            {
                throw new ContaCorrenteInexistenteException(colaboradorID);
            }
                        
            var pedidos = PedidoGatewaySQLiteFactory.Make(empresaID).ObterSaldoFlexDosPedidosNaoSincronizados(colaboradorID);
            // E.g. stored 100 and unsynchronized orders totalling -20 give 80.
            return contaCorrente.SaldoAtual + pedidos;
        }
    }
}
