/*
 * Flex-balance state; Neutro is 0 and therefore the default.
 */
namespace Core.SaldoFlex
{
    public enum EstadoSaldoFlex
    {
        Neutro = 0,
        Credito = 1,
        Debito = 2
    }
}
