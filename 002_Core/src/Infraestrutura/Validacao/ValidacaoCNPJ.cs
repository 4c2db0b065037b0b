/*
 * Validates a CNPJ. Dots, hyphens and slashes are stripped and an empty value passes. Otherwise
 * the value must be exactly 14 digits, not all the same digit, with its last two digits equal to
 * two check digits computed by weighted sums modulo 11 over the preceding digits.
 */
using System;
using Core.Infraestrutura.Validacao.Interfaces;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoCNPJ : IValidacaoCampo
    {
        public ValidacaoCNPJ()
        {
        }

        public ErroValidacao Validar(string dados)
        {
            long cnpj;

            var dadosComRetiradaDeCaracteresEspeciais = dados.Replace(".", "")
                .Replace("-", "")
                .Replace("/", "")
                .Trim();

            // A blank value after stripping counts as not filled and returns no error.
            if (string.IsNullOrWhiteSpace(dadosComRetiradaDeCaracteresEspeciais))
            {
                return null;
            }

            // Only 14 digits pass; TryParse accepts no sign or whitespace here.
            if (dadosComRetiradaDeCaracteresEspeciais.Length != 14 || !long.TryParse(dadosComRetiradaDeCaracteresEspeciais,
                    System.Globalization.NumberStyles.None, null, out cnpj))
            {
                return new ErroValidacao("Informe um CNPJ válido.");
            }

            // Rejects a run of one repeated digit. For example, "00000000000000" gives check
            // digits 0 and 0 and would otherwise pass.
            if (new string(dadosComRetiradaDeCaracteresEspeciais[0], dadosComRetiradaDeCaracteresEspeciais.Length) ==
                dadosComRetiradaDeCaracteresEspeciais)
            {
                return new ErroValidacao("Informe um CNPJ válido.");
            }

            //Cálculo do primeiro dígito
            var multiplicadoresPrimeiroDigito = new[]
            {
                5,
                4,
                3,
                2,
                9,
                8,
                7,
                6,
                5,
                4,
                3,
                2
            };
            // One weight longer than the first list, because the second sum covers the 12 base
            // digits plus the first check digit.
            var multiplicadoresSegundoDigito = new[]
            {
                6,
                5,
                4,
                3,
                2,
                9,
                8,
                7,
                6,
                5,
                4,
                3,
                2
            };

            // The first 12 digits are the base for the first check digit.
            var blocoVerificador = dadosComRetiradaDeCaracteresEspeciais.Substring(0, 12);

            var soma = 0;
            for (var i = 0; i < 12; i++)
            {
                // Each character is a digit at this point, since TryParse with NumberStyles.None
                // already accepted the whole string.
                soma += int.Parse(blocoVerificador[i].ToString()) * multiplicadoresPrimeiroDigito[i];
            }

            // A remainder of 0 or 1 gives 0, otherwise 11 minus the remainder, so the result is
            // always one digit. For base "112223330001" the sum is 102, 102 % 11 = 3, and 11 − 3 =
            // 8.
            var resto = soma % 11;
            if (resto < 2)
            {
                resto = 0;
            }
            else
            {
                resto = 11 - resto;
            }

            var primeiroDigito = resto.ToString();

            // The first check digit is appended, so the second sum runs over 13 digits.
            blocoVerificador = blocoVerificador + primeiroDigito;

            //Cálculo do segundo dígito
            soma = 0;
            for (var i = 0; i < 13; i++)
            {
                soma += int.Parse(blocoVerificador[i].ToString()) * multiplicadoresSegundoDigito[i];
            }

            // Same rule as the first digit. Continuing the example, "1122233300018" sums to 120,
            // 120 % 11 = 10, and 11 − 10 = 1.
            resto = soma % 11;
            if (resto < 2)
            {
                resto = 0;
            }
            else
            {
                resto = 11 - resto;
            }

            var segundoDigito = resto.ToString();

            // The variable now holds both check digits as a two-character string, "81" in the
            // example.
            primeiroDigito = primeiroDigito + segundoDigito;

            // The last two characters of the input must equal the computed pair.
            if (!dadosComRetiradaDeCaracteresEspeciais.EndsWith(primeiroDigito))
            {
                return new ErroValidacao("Informe um CNPJ válido.");
            }

            return null;
        }
    }
}
