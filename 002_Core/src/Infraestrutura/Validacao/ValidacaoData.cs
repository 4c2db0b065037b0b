/*
 * Checks that a date string parses with Formatacao.ParseDataSimples. Blank input passes and a
 * FormatException becomes a validation error. Null input throws at Trim, because trimming happens
 * before the blank check.
 */
using Core.Infraestrutura.Utils;
using System;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoData : Interfaces.IValidacaoCampo
    {
        public ErroValidacao Validar(string dados)
        {
            dados = dados.Trim();

            if (string.IsNullOrWhiteSpace(dados))
                return null;

            try
            {
                Formatacao.ParseDataSimples(dados);
                return null;
            }
            catch (FormatException)
            {
                return new ErroValidacao("Informe uma data válida.");
            }
        }
    }
}
