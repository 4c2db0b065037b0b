using Core.Infraestrutura.Utils;
using System;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoHora : Interfaces.IValidacaoCampo
    {
        /// <summary>
        /// Valida o campo com a hora
        /// </summary>
        /// <returns>Retorna vazio se a validação foi feita com sucesso, e preenchido se houver erro de validação.</returns>
        /// <param name="dados">Dados.</param>
        public ErroValidacao Validar(string dados)
        {
            // A null input throws here; blank passes, as in ValidacaoData.
            dados = dados.Trim();

            if (string.IsNullOrWhiteSpace(dados))
                return null;

            try
            {
                // Only a FormatException becomes the message; other exceptions escape.
                Formatacao.ParseHoraSimples(dados);
                return null;
            }
            catch (FormatException)
            {
                return new ErroValidacao("Informe uma hora válida.");
            }
        }
    }
}
