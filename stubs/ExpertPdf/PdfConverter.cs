// Stands in for ExpertPdf.HtmlToPdf.PdfConverter (commercial, not served): turns the text of an HTML page
// into a PDF, one paragraph per block element, through iTextSharp.LGPLv2.Core.
using System.IO;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ExpertPdf.HtmlToPdf
{
    /// <summary>
    /// Script, style and head are dropped, and each text run between block tags becomes one
    /// paragraph on an A4 page with the margin options. baseUrl, LicenseKey, RenderingEngine,
    /// JpegCompressionEnabled and FitWidth are ignored here, where the real converter renders the
    /// page's layout. A page with no text still gets one blank paragraph.
    /// </summary>
    public enum RenderingEngine
    {
        WebKit,
        Chrome
    }

    public class PdfDocumentOptions
    {
        public float TopMargin { get; set; }
        public float RightMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public bool JpegCompressionEnabled { get; set; }
        public bool FitWidth { get; set; }
    }

    public class PdfConverter
    {
        private static readonly string[] BlockTags = { "p", "div", "li", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "br", "table", "ul", "ol" };

        public string LicenseKey { get; set; }
        public RenderingEngine RenderingEngine { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();

        public void SavePdfFromHtmlStringToStream(string html, string baseUrl, Stream outputStream)
        {
            var page = new HtmlDocument();
            page.LoadHtml(html ?? string.Empty);
            foreach (var node in page.DocumentNode.Descendants().Where(n => n.Name == "script" || n.Name == "style" || n.Name == "head").ToList())
            {
                node.Remove();
            }

            var o = PdfDocumentOptions;
            var document = new Document(PageSize.A4, o.LeftMargin, o.RightMargin, o.TopMargin, o.BottomMargin);
            var writer = PdfWriter.GetInstance(document, outputStream);
            writer.CloseStream = false;
            document.Open();
            var wrote = false;
            foreach (var line in Lines(page.DocumentNode))
            {
                document.Add(new Paragraph(line));
                wrote = true;
            }
            if (!wrote)
            {
                document.Add(new Paragraph(" "));
            }
            document.Close();
        }

        // the text of the page, cut at each block element
        private static System.Collections.Generic.IEnumerable<string> Lines(HtmlNode root)
        {
            var current = new System.Text.StringBuilder();
            foreach (var node in root.Descendants())
            {
                if (node.NodeType == HtmlNodeType.Text)
                {
                    current.Append(WebUtility.HtmlDecode(node.InnerText));
                }
                else if (node.Name == "td" || node.Name == "th")
                {
                    current.Append(' ');
                }
                else if (BlockTags.Contains(node.Name))
                {
                    var text = System.Text.RegularExpressions.Regex.Replace(current.ToString(), @"\s+", " ").Trim();
                    if (text.Length > 0)
                    {
                        yield return text;
                    }
                    current.Clear();
                }
            }
            var last = System.Text.RegularExpressions.Regex.Replace(current.ToString(), @"\s+", " ").Trim();
            if (last.Length > 0)
            {
                yield return last;
            }
        }
    }
}
