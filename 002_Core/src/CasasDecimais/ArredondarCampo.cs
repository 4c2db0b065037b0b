/*
 * Rounds decimals half away from zero, to either the field's configured decimal places or an
 * explicit count. String input is converted with Convert.ToDecimal.
 */
using System;

namespace Core.CasasDecimais
{
    public static class ArredondarCampo
    {
        public static decimal Executar(CamposEnum campo, decimal valor)
        {
            var configuracoes = ObterConfiguracoesDoCampo.Executar(campo);
            return Executar(valor, configuracoes.CasasDecimais);
        }

        public static decimal Executar(CamposEnum campo, string valor)
        {
            // A blank string rounds as zero.
            if (string.IsNullOrWhiteSpace(valor))
            {
                return Executar(campo, 0);
            }

            var valorConvertido = Convert.ToDecimal(valor);
            return Executar(campo, valorConvertido);
        }

        public static decimal Executar(decimal valor, int casasDecimais)
        {
            // AwayFromZero rounds 2.345 to 2.35 and -2.345 to -2.35, whereas the default banker's
            // rounding would give 2.34.
            return Math.Round(valor, casasDecimais, MidpointRounding.AwayFromZero);
        }
    }
}
