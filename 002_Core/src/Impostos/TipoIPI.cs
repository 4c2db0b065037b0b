/*
 * String codes for how IPI is given: percentage (P) or fixed value (V).
 */
namespace Core.Impostos
{
    public static class TipoIPI
    {
        public const string Porcentagem = "P";
        public const string Valor = "V";
    }
}
