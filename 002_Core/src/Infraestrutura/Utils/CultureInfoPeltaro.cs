/*
 * Builds a pt-BR culture whose positive currency pattern is 2, which puts a space between symbol
 * and value, as in "R$ 10,00". The constructor is private, so instances come only from Bootstrap,
 * which hands one to CultureInfo_Setters.SetForApplication.
 */
using System.Globalization;

namespace Core.Infraestrutura.Utils
{
    public class CultureInfoPeltaro : CultureInfo
    {
        private int _padraoDeFormatacaoMonetariaPositivaComEspacoEntreSimboloEValor = 2;

        private CultureInfoPeltaro() : base("pt-BR")
        {
            NumberFormat.CurrencyPositivePattern = _padraoDeFormatacaoMonetariaPositivaComEspacoEntreSimboloEValor;
        }

        public static void Bootstrap()
        {
            CultureInfo_Setters.SetForApplication(new CultureInfoPeltaro());
        }
    }
}
