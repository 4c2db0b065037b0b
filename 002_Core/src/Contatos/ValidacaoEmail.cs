using System.Text.RegularExpressions;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;

namespace Core.Contatos
{
    /// <summary>
    /// Checks the format of an e-mail address: one "@" with a name before it and a domain with a
    /// dot after it, no spaces. Length is left to ValidacaoTexto and presence to
    /// ValidacaoObrigatorio, so an empty value is accepted.
    /// </summary>
    public class ValidacaoEmail : IValidacaoCampo
    {
        private static readonly Regex FormatoEmail = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public ErroValidacao Validar(string dados)
        {
            // Leading and trailing spaces are ignored, as in the other text validations.
            if (string.IsNullOrWhiteSpace(dados))
                return null;

            if (FormatoEmail.IsMatch(dados.Trim()))
                return null;

            return new ErroValidacao("Informe um e-mail válido.");
        }
    }
}
