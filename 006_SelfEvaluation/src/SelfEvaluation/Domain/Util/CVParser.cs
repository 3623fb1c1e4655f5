/*
 * Turns a CV file into HTML fragments in one pass. ReadLines yields the text lines; ParseCV trims
 * them, drops blank ones and adds each line to the list of the last recognised heading; Join
 * encodes and joins each list. Lines before any known heading, and lines after an unknown
 * heading-like line, are discarded. Only .docx and .txt files are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using DocumentFormat.OpenXml.Packaging;

namespace SelfEvaluation.Domain.Util
{
    /// <summary>
    /// Reads the sections of an uploaded curriculum vitae (Word .docx or plain text) that pre-fill the response:
    /// professional societies, editorial roles, honors and presentations (one line per entry), and the number of books.
    /// </summary>
    public class CVParser
    {
        /// <summary>
        /// The patterns begin with different words, so at most one matches a line and the
        /// dictionary's order does not matter; \b lets a heading end in a colon, as in "Books:".
        /// </summary>
        private static readonly Dictionary<string, Regex> Headings = new Dictionary<string, Regex>
        {
            { "Societies", new Regex(@"^(professional\s+)?societies\b", RegexOptions.IgnoreCase) },
            { "EditorRoles", new Regex(@"^editorial\s+(roles|activities|boards?)\b", RegexOptions.IgnoreCase) },
            { "Honors", new Regex(@"^honors(\s+and\s+awards)?\b", RegexOptions.IgnoreCase) },
            { "Presentations", new Regex(@"^(invited\s+)?presentations\b", RegexOptions.IgnoreCase) },
            { "Books", new Regex(@"^books\b", RegexOptions.IgnoreCase) }
        };

        /// <summary>
        /// A line counts as some other heading when it starts with a capital and has 3 to 61
        /// letters, spaces, commas, ampersands, slashes or hyphens, plus an optional final colon,
        /// e.g. "Research Funding:".
        /// </summary>
        private static readonly Regex OtherHeading = new Regex(@"^[A-Z][A-Za-z ,&/-]{2,60}:?$");

        public string Societies { get; private set; }
        public string EditorRoles { get; private set; }
        public string Honors { get; private set; }
        public string Presentations { get; private set; }
        public string BookNumber { get; private set; }

        public void ParseCV(string path)
        {
            var sections = new Dictionary<string, List<string>>();
            List<string> current = null;
            foreach (var line in ReadLines(path).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                // With no match FirstOrDefault returns the default pair, whose Key is null; a
                // matching line over 60 characters is kept as an entry rather than opening a
                // section.
                var heading = Headings.FirstOrDefault(h => h.Value.IsMatch(line) && line.Length <= 60);
                if (heading.Key != null)
                {
                    // A repeated heading replaces the earlier list, so only the last section of
                    // that name is kept.
                    current = sections[heading.Key] = new List<string>();
                }
                else if (OtherHeading.IsMatch(line) && line.Split(' ').Length <= 6 && !line.Contains("."))
                {
                    // Ends the current section; the word and period tests keep most entries out,
                    // yet a short capitalised entry such as "Fellow" ends it too, while "Best
                    // Teacher Award, 2010" stays an entry because of its digits.
                    current = null;
                }
                else if (current != null)
                {
                    current.Add(line);
                }
            }

            Societies = Join(sections, "Societies");
            EditorRoles = Join(sections, "EditorRoles");
            Honors = Join(sections, "Honors");
            Presentations = Join(sections, "Presentations");
            // BookNumber counts the lines under Books: three entries give "3", a Books heading
            // with no entries gives "0", and no heading gives null.
            BookNumber = sections.ContainsKey("Books") ? sections["Books"].Count.ToString() : null;
        }

        private static string Join(Dictionary<string, List<string>> sections, string key)
        {
            // Each line is HTML-encoded before joining with <br />, so its characters show as text
            // rather than markup; a missing or empty section gives null.
            return sections.ContainsKey(key) && sections[key].Count > 0
                ? string.Join("<br />", sections[key].Select(HttpUtility.HtmlEncode))
                : null;
        }

        private static IEnumerable<string> ReadLines(string path)
        {
            if (string.Equals(Path.GetExtension(path), ".docx", StringComparison.OrdinalIgnoreCase))
            {
                using (var document = WordprocessingDocument.Open(path, false))
                {
                    // Each paragraph becomes one line; ToList materialises the texts before the
                    // using block disposes the document, which a lazy query would be enumerated
                    // after.
                    return document.MainDocumentPart.Document.Body
                        .Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>()
                        .Select(p => p.InnerText).ToList();
                }
            }

            if (string.Equals(Path.GetExtension(path), ".txt", StringComparison.OrdinalIgnoreCase))
            {
                return File.ReadAllLines(path);
            }

            // Any other extension yields no lines, so ParseCV sets every property to null.
            return Enumerable.Empty<string>();
        }
    }
}
