/*
 * Accepts a CEP that is eight characters long after hyphens are removed and the value is trimmed,
 * or one that is empty. Anything else returns an error.
 */
using System;
using Core.Infraestrutura.Validacao.Interfaces;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoCEP : IValidacaoCampo
    {
        public ValidacaoCEP()
        {
        }

        public ErroValidacao Validar(string dados)
        {
            dados = dados.Replace("-", "");
            dados = dados.Trim();

            // Only the length is checked, not the characters themselves. "12345-678" becomes
            // "12345678" and passes, and an empty field passes as not filled.
            if (dados.Length == 8 || dados.Length == 0)
            {
                return null;
            }

            return new ErroValidacao("Informe um CEP válido.");
        }
    }
}
