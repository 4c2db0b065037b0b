/*
 * Currency codes kept as digit strings for Real, Dollar, Euro and other currencies.
 */
namespace Core.Infraestrutura
{
    public static class Moeda
    {
        public const string Real = "0";
        public const string Dolar = "1";
        public const string Euro = "2";
        public const string Outra = "3";
    }
}
