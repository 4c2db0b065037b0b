/*
 * Strips diacritics from strings and compares strings ignoring both accents and case.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Core.Infraestrutura
{
    public static class String_RemoveAcentos
    {
        public static string RemoveAcentos(this String @this)
        {
            // FormD splits an accented letter into its base letter plus combining marks. Dropping
            // the NonSpacingMark characters and recomposing with FormC turns "ação" into "acao".
            var normalized = @this.Normalize(NormalizationForm.FormD);

            return new string(normalized.Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) !=
                                                     UnicodeCategory.NonSpacingMark)
                .ToArray()).Normalize(NormalizationForm.FormC);
        }
    }

    public class StringInsensivelESemAcentos
    {
        public static bool Compare(String a, String b)
        {
            // Both sides are stripped and uppercased with the current culture, then compared
            // exactly.
            return a.RemoveAcentos().ToUpper()
                .Equals(b.RemoveAcentos().ToUpper());
        }

        public static bool Contains(String container, String contained)
        {
            // Substring containment on the normalised forms, so "SAO" is found in "São Paulo".
            return container.RemoveAcentos().ToUpper()
                .Contains(contained.RemoveAcentos().ToUpper());
        }
    }
}
