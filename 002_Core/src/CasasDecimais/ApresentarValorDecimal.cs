/*
 * Joins an integer part and a decimal part with a comma. The comma is left out when there are no
 * decimals, and "0" is written when the integer part is blank.
 */
namespace Core.CasasDecimais
{
    public static class ApresentarValorDecimal
    {
        public static string Executar(string valor)
        {
            var (inteiro, casasDecimais) = ObterValorSeparadoPorVirgula.Executar(valor);
            return Executar(inteiro, casasDecimais);
        }

        public static string Executar(string parteInteira, string parteDecimal)
        {
            if (string.IsNullOrWhiteSpace(parteDecimal))
            {
                return parteInteira;
            }

            // For example, ("", "5") gives "0,5" and ("12", "") gives "12".
            if (string.IsNullOrWhiteSpace(parteInteira))
            {
                return $"0,{parteDecimal}";
            }

            return $"{parteInteira},{parteDecimal}";
        }
    }
}
