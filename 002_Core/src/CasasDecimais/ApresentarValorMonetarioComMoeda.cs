/*
 * Formats money with ApresentarValorMonetario and puts the currency symbol from
 * Formatacao.TipoMoeda in front. When the value is negative, the minus sign is moved ahead of the
 * symbol.
 */
using Core.Infraestrutura.Utils;
using System;

namespace Core.CasasDecimais
{
    public class ApresentarValorMonetarioComMoeda
    {
        public static string Executar(CamposEnum campo, decimal valor, string moeda)
        {
            return AjustarSinalDeNegativoParaAntesDoSimboloMonetario(moeda, ApresentarValorMonetario.Executar(campo, valor));
        }

        public static string Executar(CamposEnum campo, decimal? valor, string moeda)
        {
            // A null value becomes 0 and goes through the decimal overload, so it does not get the
            // empty result of the nullable overload.
            return AjustarSinalDeNegativoParaAntesDoSimboloMonetario(moeda, ApresentarValorMonetario.Executar(campo, valor.GetValueOrDefault()));
        }

        public static string Executar(CamposEnum campo, string valor, string moeda)
        {
            return AjustarSinalDeNegativoParaAntesDoSimboloMonetario(moeda, ApresentarValorMonetario.Executar(campo, valor));
        }

        public static string Executar(decimal valor, string moeda = "0", int casasDecimais = 2)
        {
            return AjustarSinalDeNegativoParaAntesDoSimboloMonetario(moeda, ApresentarValorMonetario.Executar(valor, casasDecimais));
        }

        private static string AjustarSinalDeNegativoParaAntesDoSimboloMonetario(string moeda, string valorMonetarioFormatado)
        {
            var simboloMonetario = Formatacao.TipoMoeda(moeda);

            // The symbol and value are joined with a space, then "symbol -" is replaced. With
            // symbol X and "-1.234,50", "X -1.234,50" becomes "- X 1.234,50". Positive values are
            // not changed by the replacement.
            return $"{simboloMonetario} {valorMonetarioFormatado}".Replace($"{simboloMonetario} -", $"- {simboloMonetario} ");
        }
    }
}
