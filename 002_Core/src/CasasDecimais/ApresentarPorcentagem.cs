/*
 * Exposes percentage formatting by passing every overload's arguments unchanged to the matching
 * ApresentarCampo overload. Percentages are therefore rounded and formatted exactly like plain
 * field values.
 */
namespace Core.CasasDecimais
{
    public class ApresentarPorcentagem
    {
        public static string Executar(CamposEnum campo, decimal valor)
        {
            return ApresentarCampo.Executar(campo, valor);
        }

        /// <summary>
        /// Null or zero gives an empty string, as it does in ApresentarCampo.
        /// </summary>
        public static string Executar(CamposEnum campo, decimal? valor)
        {
            return ApresentarCampo.Executar(campo, valor);
        }

        public static string Executar(CamposEnum campo, string valor)
        {
            return ApresentarCampo.Executar(campo, valor);
        }

        public static string Executar(string valor, int casasDecimais = 2)
        {
            return ApresentarCampo.Executar(valor, casasDecimais);
        }

        public static string Executar(decimal valor, int casasDecimais = 2)
        {
            return ApresentarCampo.Executar(valor, casasDecimais);
        }

        public static string Executar(decimal? valor, int casasDecimais = 2)
        {
            return ApresentarCampo.Executar(valor, casasDecimais);
        }

    }
}
