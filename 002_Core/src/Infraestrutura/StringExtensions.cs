/*
 * String helpers that uppercase the first character, split at the first occurrence of a separator,
 * and turn line breaks into spaces.
 */
using System;
using System.Linq;
using static System.Environment;

namespace Core.Infraestrutura
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null throws and an empty string returns empty. Only the first character is uppercased,
        /// using the current culture; the rest is kept as is.
        /// </summary>
        public static string PrimeiraLetraMaiuscula(this string @this)
        {
            if (@this is null)
            {
                throw new ArgumentNullException(nameof(@this));
            }

            if (@this == "")
            {
                return "";
            }

            var primeiraLetra = char.ToUpper(@this.First())
                .ToString();
            return $"{primeiraLetra}{@this.Substring(1)}";
        }

        public static (string, string) SepararPelaPrimeiraOcorrencia(this string @this,
            char separador)
        {
            // Null or empty input gives two empty strings.
            if (string.IsNullOrEmpty(@this))
            {
                return (string.Empty,
                    string.Empty);
            }

            var index = @this.IndexOf(separador);

            // Without the separator, the whole string comes back as the first part.
            if (index == -1)
            {
                return (@this,
                    string.Empty);
            }

            var @string = @this.Substring(0,
                index);

            // The length is everything after the separator. For example, "a=b=c" split on '='
            // gives ("a", "b=c"), so later separators stay in the remainder.
            var restante = @this.Substring(index + 1,
                @this.Length - @string.Length - 1);

            return (@string,
                restante);
        }

        public static string EmLinhaUnica(this string @this)
        {
            // Only the exact Environment.NewLine sequence is replaced. On Windows that is "\r\n",
            // so a lone "\n" stays.
            var semQuebrasDeLinha = @this.Replace(NewLine, " ");
            return semQuebrasDeLinha;
        }
    }
}
