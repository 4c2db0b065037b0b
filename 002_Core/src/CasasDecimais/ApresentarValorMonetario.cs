/*
 * Formats money values with ApresentarCampo and then pads the decimal part to at least two digits.
 * The nullable overload returns an empty string for null or zero.
 */
namespace Core.CasasDecimais
{
    public static class ApresentarValorMonetario
    {
        public static string Executar(CamposEnum campo, decimal? valor)
        {
            if (valor.GetValueOrDefault() == 0)
            {
                return string.Empty;
            }

            return Executar(campo, valor.GetValueOrDefault());
        }

        /// <summary>
        /// Unlike the nullable overload, this overload does not treat zero as a special case, so
        /// zero is formatted like any other number.
        /// </summary>
        public static string Executar(CamposEnum campo, decimal valor)
        {
            string valorString = valor.ToString();

            return Executar(campo, valorString);
        }

        public static string Executar(decimal valor, int casasDecimais = 2)
        {
            var valorFormatado = ApresentarCampo.Executar(valor, casasDecimais);
            return ApresentarValorFormatado(valorFormatado);
        }

        public static string Executar(CamposEnum campo, string valor)
        {
            var valorFormatado = ApresentarCampo.Executar(campo, valor);
            return ApresentarValorFormatado(valorFormatado);
        }

        static string ApresentarValorFormatado(string valorFormatado)
        {
            const int quantidadeDeCasasDecimaisPadrao = 2;

            var (inteiro, casasDecimaisFormatada) = ObterValorSeparadoPorVirgula.Executar(valorFormatado);

            // Values with more than two decimals, from fields configured with more places, are
            // returned unchanged.
            if (casasDecimaisFormatada.Length > quantidadeDeCasasDecimaisPadrao)
            {
                return valorFormatado;
            }

            // ApresentarCampo strips trailing zeros, so they are restored here. For example, "12"
            // becomes "12,00" and "12,5" becomes "12,50".
            string casasDecimais = casasDecimaisFormatada.PadRight(quantidadeDeCasasDecimaisPadrao, '0');

            return $"{inteiro},{casasDecimais}";
        }
    }
}
