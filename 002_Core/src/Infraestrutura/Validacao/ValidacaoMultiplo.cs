/*
 * Checks that a number is an exact multiple of the step given at construction, using the decimal
 * remainder. With step 0.5, 2.5 passes and 2.3 fails. Blank input passes, and a step of 0 makes %
 * throw DivideByZeroException.
 */
using System;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoMultiplo : Interfaces.IValidacaoCampo
    {
        decimal Multiplo { get; }

        public ValidacaoMultiplo(decimal multiplo)
        {
            Multiplo = multiplo;
        }

        public ErroValidacao Validar(string dados)
        {
            if (string.IsNullOrWhiteSpace(dados))
                return null;

            var isFloat = Decimal.TryParse(dados.Trim(), out Decimal number);
            if (!isFloat)
                return new ErroValidacao("Informe um número válido.");

            if (number % Multiplo != 0)
                return new ErroValidacao($"Informe uma quantidade múltipla de {Multiplo:N}.");

            return null;
        }
    }
}
