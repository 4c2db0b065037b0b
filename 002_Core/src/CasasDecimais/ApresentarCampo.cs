/*
 * Turns decimal values into display text. The value is rounded to the field's configured decimal
 * places, or to an explicit count, then split at the comma. The integer part loses its leading
 * zeros and gets thousands separators in ParteInteira. The decimal part loses its trailing zeros
 * in ParteDecimal. ApresentarValorDecimal joins the two parts again. The nullable overloads return
 * an empty string for both null and zero.
 */
using System;

namespace Core.CasasDecimais
{
    public static class ApresentarCampo
    {
        public static string Executar(CamposEnum campo, decimal? valor)
        {
            // Null and zero both produce an empty string, not "0".
            if (valor.GetValueOrDefault() == 0)
            {
                return string.Empty;
            }

            return Executar(campo, valor.GetValueOrDefault());
        }

        public static string Executar(CamposEnum campo, decimal valor)
        {
            // The value is converted with ToString and read back by Convert.ToDecimal in
            // ArredondarCampo. Both calls use the current culture.
            return Executar(campo, valor.ToString());
        }

        public static string Executar(CamposEnum campo, string valor)
        {
            var valorArredondado = ArredondarCampo.Executar(campo, valor);
            return ApresentarValorArredondado(valorArredondado);
        }

        public static string Executar(string valor, int casasDecimais = 2)
        {
            var valorArredondado = ArredondarCampo.Executar(Convert.ToDecimal(valor), casasDecimais);
            return ApresentarValorArredondado(valorArredondado);
        }

        public static string Executar(decimal valor, int casasDecimais = 2)
        {
            var valorArredondado = ArredondarCampo.Executar(valor, casasDecimais);
            return ApresentarValorArredondado(valorArredondado);
        }

        public static string Executar(decimal? valor, int casasDecimais = 2)
        {
            if (valor.GetValueOrDefault() == 0)
            {
                return string.Empty;
            }

            return Executar(valor.GetValueOrDefault(), casasDecimais);
        }

        static string ApresentarValorArredondado(decimal valorArredondado)
        {
            var (inteiro, casasDecimais) = ObterValorSeparadoPorVirgula.Executar(valorArredondado);

            var parteInteiraFormatada = ParteInteira.Formatar(inteiro);
            var parteDecimalFormatada = ParteDecimal.Formatar(casasDecimais);

            return ApresentarValorDecimal.Executar(parteInteiraFormatada, parteDecimalFormatada);
        }
    }

    public static class ParteInteira
    {
        public static string Formatar(string parteInteira)
        {
            // For example, "0012345" becomes "12345" and then "12.345". "000" becomes empty,
            // AdicionarSeparadorDeMilhares returns the empty string unchanged, and the result
            // falls back to "0".
            return AdicionarSeparadorDeMilhares.Executar(parteInteira.RemoverZerosAEsquerda())
                    .RetornaZeroSeValorForVazio();
        }

        static string RemoverZerosAEsquerda(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return valor;
            }

            return valor.TrimStart('0');
        }

        static string RetornaZeroSeValorForVazio(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return 0.ToString();
            }

            return valor;
        }
    }

    public static class ParteDecimal
    {
        public static string Formatar(string parteDecimal)
        {
            return parteDecimal
                .RemoverZerosADireita();
        }

        /// <summary>
        /// For example, "50" becomes "5" and "00" becomes empty. ApresentarValorDecimal then leaves
        /// out the comma, so 12.00 is shown as "12".
        /// </summary>
        static string RemoverZerosADireita(this string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return valor;
            }

            return valor.TrimEnd('0');
        }
    }
}
