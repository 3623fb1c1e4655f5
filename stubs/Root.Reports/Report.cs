// Stands in for Root.Reports (the PDF report library), which is not served: the report, page, font,
// pen, brush and text objects and the table layout manager the reports call, drawn with PDFsharp.
// Positions and sizes are in millimetres from the top left corner of an A4 page, as in Root.Reports.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Root.Reports
{
    public abstract class Report
    {
        internal readonly List<Page> Pages = new List<Page>();
        private bool created;

        protected Report()
        {
            SystemFontResolver.Install();
        }

        protected internal Page page_Cur;

        /// <summary>Builds the report's pages.</summary>
        protected abstract void Create();

        /// <summary>Builds the report (once) and writes it as PDF.</summary>
        public void Save(Stream stream)
        {
            if (!created)
            {
                Create();
                created = true;
            }
            SystemFontResolver.Install();
            using (var document = new PdfDocument())
            {
                foreach (var page in Pages)
                {
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromMillimeter(page.rWidthMM);
                    pdfPage.Height = XUnit.FromMillimeter(page.rHeightMM);
                    using (var gfx = XGraphics.FromPdfPage(pdfPage))
                    {
                        page.Draw(gfx, 0, 0);
                    }
                }
                document.Save(stream, false);
            }
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Save(stream);
            }
        }

        internal static double Pt(double mm) => mm * 72.0 / 25.4;
    }

    public class FontDef
    {
        public enum StandardFont { Helvetica, TimesRoman, Courier }

        public FontDef(Report report, StandardFont standardFont)
        {
            Font = standardFont;
        }

        internal StandardFont Font { get; }
    }

    public abstract class FontProp
    {
        protected FontProp(FontDef fontDef, double sizeMM)
        {
            this.fontDef = fontDef;
            rSizeMM = sizeMM;
        }

        public readonly FontDef fontDef;
        public double rSizeMM;
        public bool bBold;

        /// <summary>The distance between two lines of this font.</summary>
        public double rLineFeedMM => rSizeMM * 1.2;

        internal XFont XFont(double scale = 1)
        {
            var family = fontDef.Font == FontDef.StandardFont.Courier ? "Courier" : fontDef.Font == FontDef.StandardFont.TimesRoman ? "Times" : "Helvetica";
            return new XFont(family, Report.Pt(rSizeMM) * scale, bBold ? XFontStyleEx.Bold : XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
        }

        internal double WidthMM(string text)
        {
            var size = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards).MeasureString(text, XFont());
            return size.Width * 25.4 / 72.0;
        }
    }

    public class FontPropMM : FontProp
    {
        public FontPropMM(FontDef fontDef, double sizeMM) : base(fontDef, sizeMM) { }
    }

    public class PenProp
    {
        public PenProp(Report report, double widthMM, Color color)
        {
            rWidthMM = widthMM;
            this.color = color;
        }

        public double rWidthMM;
        public Color color;

        internal XPen XPen => new XPen(XColor.FromArgb(color.A, color.R, color.G, color.B), Report.Pt(rWidthMM));
    }

    public class BrushProp
    {
        public BrushProp(Report report, Color color)
        {
            this.color = color;
        }

        public Color color;

        internal XBrush XBrush => new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
    }

    /// <summary>Something drawn on a page; its position is its top left corner.</summary>
    public abstract class RepObj
    {
        internal abstract double Width { get; }
        internal abstract double Height { get; }
        internal abstract void Draw(XGraphics gfx, double xMM, double yMM);
    }

    public class RepString : RepObj
    {
        public RepString(FontProp fontProp, string text)
        {
            this.fontProp = fontProp;
            sText = text ?? "";
        }

        public readonly FontProp fontProp;
        public readonly string sText;
        internal double scale = 1;

        internal override double Width => fontProp.WidthMM(sText) * scale;
        internal override double Height => fontProp.rSizeMM * scale;

        internal override void Draw(XGraphics gfx, double xMM, double yMM)
        {
            var font = fontProp.XFont(scale);
            // Text is always drawn in black here; in Root.Reports the text colour comes from the
            // FontProp.
            gfx.DrawString(sText, font, XBrushes.Black, Report.Pt(xMM), Report.Pt(yMM + Height), XStringFormats.BaseLineLeft);
        }
    }

    public class RepLineMM : RepObj
    {
        private readonly PenProp pen;
        private readonly double dx;
        private readonly double dy;

        public RepLineMM(PenProp penProp, double rDeltaX, double rDeltaY)
        {
            pen = penProp;
            dx = rDeltaX;
            dy = rDeltaY;
        }

        internal override double Width => Math.Abs(dx);
        internal override double Height => Math.Abs(dy);

        internal override void Draw(XGraphics gfx, double xMM, double yMM)
        {
            gfx.DrawLine(pen.XPen, Report.Pt(xMM), Report.Pt(yMM), Report.Pt(xMM + dx), Report.Pt(yMM + dy));
        }
    }

    internal class RepRect : RepObj
    {
        private readonly double width;
        private readonly double height;
        private readonly BrushProp brush;

        public RepRect(BrushProp brush, double width, double height)
        {
            this.brush = brush;
            this.width = width;
            this.height = height;
        }

        internal override double Width => width;
        internal override double Height => height;

        internal override void Draw(XGraphics gfx, double xMM, double yMM)
        {
            gfx.DrawRectangle(brush.XBrush, Report.Pt(xMM), Report.Pt(yMM), Report.Pt(width), Report.Pt(height));
        }
    }

    /// <summary>A box of objects placed relative to its top left corner.</summary>
    public class Container : RepObj
    {
        private readonly List<(double x, double y, RepObj obj)> items = new List<(double, double, RepObj)>();
        public Container(double widthMM, double heightMM)
        {
            rWidthMM = widthMM;
            rHeightMM = heightMM;
        }

        public double rWidthMM { get; set; }
        public double rHeightMM { get; set; }
        internal override double Width => rWidthMM;
        internal override double Height => rHeightMM;

        internal IReadOnlyList<(double x, double y, RepObj obj)> Items => items;

        public void AddMM(double rX, double rY, RepObj repObj) => items.Add((rX, rY, repObj));

        /// <summary>Places the object with its horizontal centre at x and its top at y.</summary>
        public void AddCT_MM(double rX, double rY, RepObj repObj) => AddAlignedMM(rX, 0.5, rY, 0, repObj);

        /// <summary>Places the object so that the point at (alignH, alignV) of it (0 left/top .. 1 right/bottom) lies at (x, y).</summary>
        public void AddAlignedMM(double rX, double rAlignH, double rY, double rAlignV, RepObj repObj) =>
            items.Add((rX - repObj.Width * rAlignH, rY - repObj.Height * rAlignV, repObj));

        internal override void Draw(XGraphics gfx, double xMM, double yMM)
        {
            foreach (var (x, y, obj) in items) obj.Draw(gfx, xMM + x, yMM + y);
        }
    }

    public class Page : Container
    {
        /// <summary>A new A4 page at the end of the report; it becomes the report's current page.</summary>
        public Page(Report report) : base(210, 297)
        {
            report.Pages.Add(this);
            report.page_Cur = this;
        }
    }

    /// <summary>Finds the system's TrueType fonts (DejaVu, Liberation ...) for the standard PDF font names.</summary>
    internal class SystemFontResolver : IFontResolver
    {
        private static readonly object Lock = new object();

        internal static void Install()
        {
            lock (Lock)
            {
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var mono = familyName.StartsWith("Courier", StringComparison.OrdinalIgnoreCase);
            var serif = familyName.StartsWith("Times", StringComparison.OrdinalIgnoreCase);
            var name = (mono ? "Mono" : serif ? "Serif" : "Sans") + (isBold ? "-Bold" : "");
            return new FontResolverInfo(name);
        }

        public byte[] GetFont(string faceName)
        {
            var bold = faceName.EndsWith("-Bold");
            var kind = faceName.Split('-')[0];
            var candidates = new[]
            {
                "DejaVu" + (kind == "Sans" ? "Sans" : kind == "Mono" ? "SansMono" : "Serif") + (bold ? "-Bold" : "") + ".ttf",
                "Liberation" + kind + (bold ? "-Bold" : "-Regular") + ".ttf",
                "DejaVuSans.ttf"
            };
            foreach (var dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
            {
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) continue;
                foreach (var candidate in candidates)
                {
                    foreach (var file in Directory.EnumerateFiles(dir, candidate, SearchOption.AllDirectories))
                    {
                        return File.ReadAllBytes(file);
                    }
                }
            }
            throw new FileNotFoundException("No TrueType font found for " + faceName + " (install fonts-dejavu-core).");
        }
    }
}
