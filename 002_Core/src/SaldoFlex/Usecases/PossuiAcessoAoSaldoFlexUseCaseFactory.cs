/*
 * Builds the access check with a fresh gateway.
 */
namespace Core.SaldoFlex.Usecases
{
    public static class PossuiAcessoAoSaldoFlexUseCaseFactory
    {
        public static PossuiAcessoAoSaldoFlexUseCase Make()
        {
            return new PossuiAcessoAoSaldoFlexUseCase(ContaCorrenteGateway.Make());
        }
    }
}
