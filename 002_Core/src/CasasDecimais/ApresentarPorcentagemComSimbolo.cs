/*
 * Formats percentages through ApresentarPorcentagem and appends a "%" sign to each result. Empty
 * results stay empty.
 */
namespace Core.CasasDecimais
{
    public static class ApresentarPorcentagemComSimbolo
    {
        public static string Executar(CamposEnum campo, decimal valor)
        {
            return ApresentarPorcentagem.Executar(campo, valor)
                    .ConcatenarSimboloDePorcentagem();
        }

        public static string Executar(CamposEnum campo, decimal? valor)
        {
            // For null or zero, the underlying result is empty, so the output is "" and not "0%".
            return ApresentarPorcentagem.Executar(campo, valor)
                    .ConcatenarSimboloDePorcentagem();
        }

        public static string Executar(CamposEnum campo, string valor)
        {
            return ApresentarPorcentagem.Executar(campo, valor)
                    .ConcatenarSimboloDePorcentagem();
        }

        public static string Executar(string valor, int casasDecimais = 2)
        {
            return ApresentarPorcentagem.Executar(valor, casasDecimais)
                    .ConcatenarSimboloDePorcentagem();
        }

        public static string Executar(decimal valor, int casasDecimais = 2)
        {
            return ApresentarPorcentagem.Executar(valor, casasDecimais)
                    .ConcatenarSimboloDePorcentagem();
        }

        public static string Executar(decimal? valor, int casasDecimais = 2)
        {
            return ApresentarPorcentagem.Executar(valor, casasDecimais)
                    .ConcatenarSimboloDePorcentagem();
        }

        /// <summary>
        /// A blank result gets no symbol, so a lone "%" never appears. For example, 12.50 becomes
        /// "12,5%".
        /// </summary>
        static string ConcatenarSimboloDePorcentagem(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return string.Empty;
            }

            return $"{valor}%";
        }
    }
}
