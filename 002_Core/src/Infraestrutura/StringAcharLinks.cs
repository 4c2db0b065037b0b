/*
 * Finds web-looking links in text and yields each match with its start index and length.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Core.Infraestrutura
{
    public static class StringAcharLinks
    {
        public static IEnumerable<(string, int, int)> AcharLinks(this string @this)
        {
            Regex regex = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            foreach (Match match in regex.Matches(@this))
            {
                yield return (match.Value, match.Index, match.Length);
            }
        }
    }
}
