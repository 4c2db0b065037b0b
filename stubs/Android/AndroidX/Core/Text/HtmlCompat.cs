// Stand-in for AndroidX.Core.Text.HtmlCompat (androidx.core): HTML text to displayed text: tags dropped, line breaks and
// paragraphs as new lines (blank lines between blocks in legacy mode), entities decoded.
using System.Net;
using System.Text.RegularExpressions;
using Android.Text;

namespace AndroidX.Core.Text
{
    public sealed class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;
        public const int FromHtmlSeparatorLineBreakParagraph = 1;

        HtmlCompat() { }

        public static ISpanned FromHtml(string source, int flags)
        {
            var texto = source ?? "";
            texto = Regex.Replace(texto, @"\s+", " ");
            texto = Regex.Replace(texto, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            var separador = (flags & FromHtmlSeparatorLineBreakParagraph) != 0 ? "\n" : "\n\n";
            texto = Regex.Replace(texto, @"</?(p|div|h[1-6]|blockquote|ul|ol)(\s[^>]*)?>", separador, RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"<li(\s[^>]*)?>", "\n• ", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"<[^>]+>", "");
            texto = WebUtility.HtmlDecode(texto);
            texto = Regex.Replace(texto, @" *\n *", "\n");
            texto = Regex.Replace(texto, @"\n{3,}", "\n\n").Trim('\n');
            // Only plain text comes back here; the real call keeps styles such as bold and links
            // as spans.
            return new SpannableString(texto);
        }

        /// <summary>
        /// Spans and new lines are not turned into tags here; the real call converts both.
        /// </summary>
        public static string ToHtml(ISpanned text, int options) => "<p dir=\"ltr\">" + WebUtility.HtmlEncode(text?.ToString() ?? "") + "</p>\n";
    }
}
