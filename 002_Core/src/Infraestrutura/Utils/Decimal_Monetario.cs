namespace Core.Infraestrutura.Utils
{
    public static class Decimal_Monetario
    {
        /// <summary>
        /// Same text as Formatacao.Monetario with 2 places in reais: 1234.5 gives "R$ 1.234,50" in
        /// pt-BR, and null gives "R$ 0,00".
        /// </summary>
        public static string Monetario(this decimal? @this)
        {
            return Formatacao.Monetario(@this);
        }

        public static string Monetario(this decimal @this)
        {
            return Formatacao.Monetario(@this);
        }
    }
}
