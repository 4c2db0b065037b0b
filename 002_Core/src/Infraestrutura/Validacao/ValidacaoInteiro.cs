/*
 * Validates integer text with optional inclusive bounds, returning null when it passes. Blank or
 * null input passes before trimming. Otherwise int.TryParse decides, so decimals, thousands
 * separators and values outside the int range fail as not a number. Bounds can be set but not read
 * from outside, and apply only when set: with ValorMinimo 1, the value 1 passes and 0 fails with a
 * message naming 1.
 */
namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoInteiro : Interfaces.IValidacaoCampo
    {
        public int? ValorMinimo { private get; set; }
        public int? ValorMaximo { private get; set; }

        public ErroValidacao Validar(string dados)
        {
            if (string.IsNullOrWhiteSpace(dados))
                return null;

            dados = dados.Trim();

            (var isNumero, var numero) = TentaConverterStringEmNumero(dados);

            if (!isNumero)
                return new ErroValidacao("Informe um número válido.");

            if (ValorEhMenorDoQueOMinimo(numero))
                return new ErroValidacao($"Informe um número acima de {ValorMinimo}.");

            if (ValorEhMaiorQueOMaximo(numero))
                return new ErroValidacao($"Informe um número abaixo de {ValorMaximo}.");

            return null;
        }

        private (bool isNumero, int numero) TentaConverterStringEmNumero(string texto)
        {
            var isNumero = int.TryParse(texto, out int numero);
            return (isNumero, numero);
        }

        private bool ValorEhMenorDoQueOMinimo(int inteiro)
        {
            return ValorMinimo.HasValue && inteiro < ValorMinimo;
        }

        private bool ValorEhMaiorQueOMaximo(int inteiro)
        {
            return ValorMaximo.HasValue && inteiro > ValorMaximo;
        }
    }
}
