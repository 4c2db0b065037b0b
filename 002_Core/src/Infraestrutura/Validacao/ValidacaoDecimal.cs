/*
 * Validates decimal text against optional bounds, returning null when it passes or is skipped.
 */
namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoDecimal : Interfaces.IValidacaoCampo
    {
        public decimal? ValorMinimo { get; set; }
        public decimal? ValorMaximo { get; set; }

        public bool UsaValorPadrao { get; set; }

        public ErroValidacao Validar(string dados)
        {
            // Blank input passes unless UsaValorPadrao is set. In that case it is checked as 0, so
            // a minimum above 0 makes blank input fail.
            if (string.IsNullOrWhiteSpace(dados))
            {
                if (UsaValorPadrao)
                    dados = "0";
                else
                    return null;
            }

            dados = dados.Trim();

            // Parsing uses the current culture, so the decimal separator follows the culture
            // installed by CultureInfoPeltaro.Bootstrap.
            var isDecimal = decimal.TryParse(dados, out decimal valor);

            if (!isDecimal)
                return new ErroValidacao("Informe um número válido.");

            // Both bounds are inclusive: with ValorMinimo 1, the value 1 passes and 0.99 fails.
            if (ValorMinimo.HasValue && (valor < ValorMinimo))
                return new ErroValidacao(ObterErroDeValorMinimoUltrapassado());

            if (ValorMaximo.HasValue && (valor > ValorMaximo))
                return new ErroValidacao(ObterErroDeValorMaximoUltrapassado());

            return null;
        }

        /// <summary>
        /// Virtual so subclasses can reword messages. The :N format uses the current culture's
        /// separators.
        /// </summary>
        protected virtual string ObterErroDeValorMinimoUltrapassado()
        {
            return $"Informe um número acima de {ValorMinimo:N}.";
        }

        protected virtual string ObterErroDeValorMaximoUltrapassado()
        {
            return $"Informe um número abaixo de {ValorMaximo:N}.";
        }
    }
}
