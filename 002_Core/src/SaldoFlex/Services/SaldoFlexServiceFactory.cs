/*
 * Returns a new SaldoFlexService on each call.
 */
namespace Core.SaldoFlex.Services
{
    public static class SaldoFlexServiceFactory
    {
        public static ISaldoFlexService Make()
        {
            return new SaldoFlexService();
        }
    }
}
