/*
 * Splits a number's text at the comma into integer and decimal parts, for example "12,50" into
 * "12" and "50".
 */
using System;

namespace Core.CasasDecimais
{
    public static class ObterValorSeparadoPorVirgula
    {
        /// <summary>
        /// ToString uses the current culture, so with a dot separator the whole text becomes the
        /// integer part.
        /// </summary>
        public static (string parteInteira, string parteDecimal) Executar(decimal valor)
        {
            return Executar(valor.ToString());
        }
        
        public static (string parteInteira, string parteDecimal) Executar(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return (string.Empty, string.Empty);
            
            var valores = valor.Split(',');

           // Blank input yields two empty strings. Text with no comma, or with more than one
           // comma, yields an empty decimal part.
           return (valores[0], valores.Length == 2 ? valores[1] : string.Empty);
        }
    }
}
