/*
 * Static entry point for reading flex accounts through a single gateway.
 */
namespace Core.SaldoFlex
{
    public class ContaCorrenteService
    {
        /// <summary>
        /// Created once when the type initializes and shared by every call.
        /// </summary>
        private static readonly ContaCorrenteGateway Gateway = ContaCorrenteGateway.Make();

        public static ContaCorrente ObterContaCorrente(int contaCorrenteId)
        {
            return Gateway.ObterPorID(contaCorrenteId);
        }

        public static ContaCorrente ObterContaCorrenteDoColaborador(int empresaId, int representadaId, int colaboradorId)
        {
            return Gateway.ObterContaCorrenteDoColaborador(empresaId, representadaId, colaboradorId);
        }
    }
}
