// Stand-in for Android.Text.Util.Linkify (Mono.Android): turns the web addresses, e-mail addresses and phone numbers in a
// text into URLSpans.
using System;
using System.Text.RegularExpressions;
using Android.Text.Style;

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

    public static class Linkify
    {
        static readonly Regex Web = new Regex(@"\b((https?://)|(www\.))[^\s<>""]+[^\s<>"".,;:!?)\]]", RegexOptions.IgnoreCase);
        static readonly Regex Email = new Regex(@"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase);
        static readonly Regex Telefone = new Regex(@"(\+?\d[\d\s()-]{6,}\d)");

        /// <summary>
        /// Spans from the three passes may overlap, and URLSpans already in the text are kept.
        /// Android's Linkify removes old URLSpans and drops overlapping links. MapAddresses is
        /// never handled here.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            bool achou = false;
            var texto = text.ToString();
            if (mask.HasFlag(MatchOptions.WebUrls))
                foreach (Match m in Web.Matches(texto))
                {
                    var url = m.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + m.Value : m.Value;
                    text.SetSpan(new URLSpan(url), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    achou = true;
                }
            if (mask.HasFlag(MatchOptions.EmailAddresses))
                foreach (Match m in Email.Matches(texto))
                {
                    text.SetSpan(new URLSpan("mailto:" + m.Value), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    achou = true;
                }
            if (mask.HasFlag(MatchOptions.PhoneNumbers))
                foreach (Match m in Telefone.Matches(texto))
                {
                    text.SetSpan(new URLSpan("tel:" + Regex.Replace(m.Value, @"[^\d+]", "")), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    achou = true;
                }
            return achou;
        }
    }
}
