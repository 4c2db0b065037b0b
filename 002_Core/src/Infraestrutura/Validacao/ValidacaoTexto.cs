/*
 * Limits text length, measured after trimming, to TamanhoMaximo. A limit of 0 or less, the
 * parameterless constructor's default, disables the check, and null or empty text always passes.
 * Example: with limit 3, "  abc  " passes.
 */
using System;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoTexto : Interfaces.IValidacaoCampo
    {
        public ValidacaoTexto()
        {
        }

        public ValidacaoTexto(int tamanhoMaximo)
        {
            TamanhoMaximo = tamanhoMaximo;
        }

        public int TamanhoMaximo { private get; set; }

        public ErroValidacao Validar(string dados)
        {
            if (TamanhoMaximo > 0 && !string.IsNullOrEmpty(dados) && dados.Trim().Length > TamanhoMaximo)
                return new ErroValidacao($"Este campo aceita no máximo {TamanhoMaximo} caracteres.");

            return null;
        }
    }
}
