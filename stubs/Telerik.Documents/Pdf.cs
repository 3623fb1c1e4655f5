// Stands in for Telerik Document Processing (PdfFormatProvider): writes a RadFixedDocument as PDF
// through PDFsharp, drawing each page's recorded content. Fonts come from the machine's TrueType
// files (DejaVu Sans on Debian, Arial on Windows) whatever family the report names.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Media;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public void Export(RadFixedDocument document, Stream output, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            using var pdf = new PdfDocument();
            pdf.Info.Author = document.DocumentInfo.Author ?? "";
            pdf.Info.Title = document.DocumentInfo.Title ?? "";
            pdf.Info.Subject = document.DocumentInfo.Description ?? "";
            foreach (var page in document.Pages)
            {
                if (watch.Elapsed > timeout)
                    throw new TimeoutException("The PDF export took longer than " + timeout + ".");
                var pdfPage = pdf.AddPage();
                pdfPage.Width = XUnit.FromPoint(Unit.DipToPoint(page.Size.Width));
                pdfPage.Height = XUnit.FromPoint(Unit.DipToPoint(page.Size.Height));
                using var gfx = XGraphics.FromPdfPage(pdfPage);
                gfx.ScaleTransform(72d / 96d);
                foreach (var draw in page.Content)
                    draw(gfx);
            }
            pdf.Save(output, false);
        }
    }

    internal static class Fonts
    {
        private static readonly object Gate = new object();
        private static XGraphics measure;

        public static XFont Create(string family, double size, XFontStyleEx style)
        {
            Install();
            return new XFont(family, size, style);
        }

        public static double Measure(string text, XFont font)
        {
            lock (Gate)
            {
                measure ??= XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return measure.MeasureString(text, font).Width;
            }
        }

        private static void Install()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        private class SystemFontResolver : IFontResolver
        {
            private static readonly string[][] Candidates =
            {
                new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", @"C:\Windows\Fonts\arial.ttf" },
                new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf", @"C:\Windows\Fonts\arialbd.ttf" },
                new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans-Oblique.ttf", @"C:\Windows\Fonts\ariali.ttf" },
                new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans-BoldOblique.ttf", @"C:\Windows\Fonts\arialbi.ttf" }
            };

            /// <summary>
            /// The family argument is ignored here: bold adds 1 and italic adds 2, so a bold italic
            /// request in any family becomes face3 and is read from the fourth Candidates row. The
            /// library looks fonts up by the family the report names.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
                => new FontResolverInfo("face" + ((bold ? 1 : 0) + (italic ? 2 : 0)));

            public byte[] GetFont(string faceName)
            {
                var files = Candidates[int.Parse(faceName.Substring(4))];
                var file = files.FirstOrDefault(File.Exists) ?? Candidates[0].FirstOrDefault(File.Exists)
                    ?? throw new FileNotFoundException("No TrueType font found for the PDF: " + string.Join(", ", files));
                return File.ReadAllBytes(file);
            }
        }
    }
}
