/*
 * Describes an input field's numeric limits: total digits, decimal places, and allowed minimum and
 * maximum. A missing maximum is derived as all nines over the digit count, with the last
 * casasDecimais digits after the comma. With no minimum either, the minimum is the negated
 * maximum.
 */
using System;
using System.Linq;

namespace Core.CasasDecimais
{
    public class ConfiguracoesDoCampo
    {
        public int MaximoDeDigitos { get; set; }
        public int CasasDecimais { get; set; }
        public decimal ValorMinimo { get; set; }
        public decimal ValorMaximo { get; set; }

        public ConfiguracoesDoCampo(int maximoDeDigitos, int casasDecimais, decimal valorMinimo, decimal valorMaximo)
        {
            MaximoDeDigitos = maximoDeDigitos;
            CasasDecimais = casasDecimais;
            ValorMinimo = valorMinimo;
            ValorMaximo = valorMaximo;
        }

        public ConfiguracoesDoCampo(int maximoDeDigitos, int casasDecimais, decimal valorMinimo)
        {
            MaximoDeDigitos = maximoDeDigitos;
            CasasDecimais = casasDecimais;
            ValorMinimo = valorMinimo;
            ValorMaximo = GerarValorMaximo(maximoDeDigitos, casasDecimais);
        }

        public ConfiguracoesDoCampo(int maximoDeDigitos, int casasDecimais)
        {
            MaximoDeDigitos = maximoDeDigitos;
            CasasDecimais = casasDecimais;
            ValorMinimo = decimal.Negate(GerarValorMaximo(maximoDeDigitos, casasDecimais));
            ValorMaximo = GerarValorMaximo(maximoDeDigitos, casasDecimais);
        }

        /// <summary>
        /// Builds a string of nines, inserts a comma before the last casasDecimais digits and
        /// parses it. For example, (8, 2) gives "999999,99", which is 999999.99. Convert.ToDecimal
        /// uses the current culture, which must treat the comma as the decimal separator.
        /// </summary>
        private decimal GerarValorMaximo(int maximoDeDigitos, int casasDecimais)
        {
            var valorMaximo = string.Join("", Enumerable.Repeat("9", maximoDeDigitos));
            return Convert.ToDecimal(valorMaximo.Insert(maximoDeDigitos - casasDecimais, ","));
        }
    }
}
