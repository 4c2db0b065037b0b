/*
 * Normalizes text for searching: FormD splits accents off letters, all characters outside
 * printable ASCII are dropped, and the rest is lowercased, so 'Ação' becomes 'acao'. Null or blank
 * input is returned as is.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Core.Infraestrutura
{
    public static class PadronizarTextoPesquisavelUseCase
    {
        public static string Executar(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
            {
                return texto;
            }

            return Regex
                .Replace(texto.Normalize(NormalizationForm.FormD), @"[^\u0020-\u007E]+", string.Empty)
                .ToLower();
        }
    }
}
