/*
 * Extension helpers on string: null-or-empty tests, and CleanHtml, which strips script-related
 * markup from posted rich text with regular expressions.
 */
using System.Text.RegularExpressions;

namespace SelfEvaluation.Helpers
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        // drops scripts, styles, comments and event-handler attributes from posted rich text
        public static string CleanHtml(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var html = value;
            string previous;
            // The passes repeat until one pass changes nothing, so removals that join into a new
            // match are caught. For example, "<scr<script></script>ipt>x</script>" first loses its
            // inner pair and becomes "<script>x</script>", which the second pass removes.
            do
            {
                previous = html;
                html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Catches an unpaired or unclosed script or style tag that the paired removal left
                // behind.
                html = Regex.Replace(html, @"</?(script|style)\b[^>]*>?", string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, @"<!--.*?-->", string.Empty, RegexOptions.Singleline);
                // An on-attribute is removed only when it follows whitespace, a slash or a quote.
                // Its value may be in double quotes, in single quotes, or unquoted up to a space
                // or ">".
                html = Regex.Replace(html, @"(?<=[\s/""'])on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", string.Empty, RegexOptions.IgnoreCase);
                // Whitespace is allowed between the letters, so "java script:" is removed as well.
                html = Regex.Replace(html, @"(j\s*a\s*v\s*a|v\s*b)\s*s\s*c\s*r\s*i\s*p\s*t\s*:", string.Empty, RegexOptions.IgnoreCase);
            } while (html != previous);
            return html;
        }
    }
}
