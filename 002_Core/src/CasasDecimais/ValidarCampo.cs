/*
 * Checks a typed or numeric value against its field's limits and returns it rounded to the field's
 * decimal places. Blank text counts as zero. Unparsable text raises
 * FalhaDeConversaoParaDecimalException. An out-of-range value raises ValorInvalidoException, with
 * the minimum checked first.
 */
using System;

namespace Core.CasasDecimais
{
    public static class ValidarCampo
    {
        public static decimal Executar(CamposEnum campo, string valor)
        {
            var valorDecimal = ConverterValor(valor);
            return Executar(campo, valorDecimal);
        }

        public static decimal Executar(CamposEnum campo, decimal valor)
        {
            var configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(campo);
            ValidarMinimo(configuracoesDoCampo.ValorMinimo, valor);
            ValidarMaximo(configuracoesDoCampo.ValorMaximo, valor);
            // The limits are checked against the unrounded value, and rounding by ArredondarCampo
            // comes only after both checks pass.
            return ArredondarCampo.Executar(valor, configuracoesDoCampo.CasasDecimais);
        }

        private static decimal ConverterValor(string valor)
        {
            try
            {
                // Parsing follows the current culture. Any failure, overflow included, is rethrown
                // with the original text.
                return string.IsNullOrWhiteSpace(valor) ? 0 : Convert.ToDecimal(valor);
            }
            catch (Exception)
            {
                throw new FalhaDeConversaoParaDecimalException(valor);
            }
        }

        private static void ValidarMinimo(decimal minimo, decimal valor)
        {
            if (valor < minimo)
                throw new ValorInvalidoException($"Valor mínimo permitido: {minimo}. Valor recebido: {valor}.");
        }

        private static void ValidarMaximo(decimal maximo, decimal valor)
        {
            if (valor > maximo)
                throw new ValorInvalidoException($"Valor máximo permitido: {maximo}. Valor recebido: {valor}.");
        }
    }
}
