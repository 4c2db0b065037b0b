/*
 * Builds the caption for an average discount. Null gives an empty string, and a value that
 * PoliticasComerciaisServices.EhAcrescimo reports as a surcharge gives "Acréscimo médio". Anything
 * else gives "Desconto médio", with a trailing colon added on request.
 */
using System;
using Core.PoliticasComerciais;

namespace Core.Pedidos
{
    public static class DescontoMedioPresenter
    {
        private const string TextoDescontoMedio = "Desconto médio";
        private const string TextoAcrescimoMedio = "Acréscimo médio";

        public static string ObterTextoDeApresentacaoDoDescontoMedio(decimal? valor, bool adicionarSufixoDoisPontos = false)
        {
            if (!valor.HasValue) return string.Empty;

            return ObterTexto(valor.Value, adicionarSufixoDoisPontos);
        }

        /// <summary>
        /// Drops the sign, so -3.5 gives 3.5 and the direction is carried only by the caption.
        /// </summary>
        public static decimal ObterValorAbsolutoDoDesconto(decimal valor)
        {
            return Math.Abs(valor);
        }

        private static string ObterTexto(decimal valor, bool adicionarSufixoDoisPontos)
        {
            var texto = ObterTextoParaApresentacao(valor);
            if (!adicionarSufixoDoisPontos) return texto;

            return $"{texto}:";
        }

        private static string ObterTextoParaApresentacao(decimal valor)
        {
            if (PoliticasComerciaisServices.EhAcrescimo(valor)) return TextoAcrescimoMedio;

            return TextoDescontoMedio;
        }
    }
}
