// Stands in for Telerik Document Processing (RadPdfProcessing): a fixed document of pages, and the
// content editor that lays out text blocks, tables and lines on a page at the editor's position.
// Drawing is recorded per page and written out by PdfFormatProvider through PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PdfSharp.Drawing;
using Telerik.Documents.Core.Fonts;
using Telerik.Documents.Primitives;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Fixed.Model.Editing.Tables;
using Fonts = Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Fonts;

namespace Telerik.Windows.Documents.Fixed.Model
{
    /// <summary>
    /// Mimics RadPdfProcessing's fixed document, page and editor types, and differs in one way.
    /// DrawBlock and DrawTable do not turn their content into page elements at the call. They keep
    /// the block or table object and lay it out again when the page is written. Any text, rows or
    /// cells added to it afterwards therefore still show up in the output. In RadPdfProcessing,
    /// content is fixed at the time it is drawn.
    /// </summary>
    public class RadFixedDocument
    {
        public DocumentInfo DocumentInfo { get; } = new DocumentInfo();
        public RadFixedPageCollection Pages { get; } = new RadFixedPageCollection();
    }

    public class DocumentInfo
    {
        public string Author { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class RadFixedPage
    {
        // A4 in device independent pixels.
        public Size Size { get; set; } = new Size(793.7, 1122.5);
        internal List<Action<XGraphics>> Content { get; } = new List<Action<XGraphics>>();
    }

    public class RadFixedPageCollection : IEnumerable<RadFixedPage>
    {
        private readonly List<RadFixedPage> pages = new List<RadFixedPage>();

        public RadFixedPage AddPage()
        {
            var page = new RadFixedPage();
            pages.Add(page);
            return page;
        }

        public int Count => pages.Count;
        public IEnumerator<RadFixedPage> GetEnumerator() => pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.ColorSpaces
{
    public class RgbColor
    {
        public RgbColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        internal XColor ToXColor() => XColor.FromArgb(R, G, B);
    }

    public static class RgbColors
    {
        public static RgbColor Black => new RgbColor(0, 0, 0);
        public static RgbColor White => new RgbColor(255, 255, 255);
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing.Flow
{
    public enum HorizontalAlignment { Left, Center, Right }
    public enum VerticalAlignment { Top, Center, Bottom }
    public enum TableLayoutType { AutoFit, FixedWidth }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing
{
    public class TextProperties
    {
        public double FontSize { get; set; } = 12;
    }

    public class GraphicProperties
    {
        public RgbColor StrokeColor { get; set; } = RgbColors.Black;
        public double StrokeThickness { get; set; } = 1;
    }

    public class Border
    {
        public Border(double thickness, RgbColor color) { Thickness = thickness; Color = color; }
        public double Thickness { get; }
        public RgbColor Color { get; }
    }

    public class SimplePosition
    {
        public double X { get; private set; }
        public double Y { get; private set; }

        // Places what is drawn next at (offsetX, offsetY) from the page's top left corner.
        public void Translate(double offsetX, double offsetY)
        {
            X = offsetX;
            Y = offsetY;
        }
    }

    // Text that wraps into lines within a width, aligned within its widest line (or its table cell).
    public class Block
    {
        private const double LineSpacing = 1.2;
        private readonly List<(string Text, XFont Font)> runs = new List<(string, XFont)>();
        private double? measuredWidth;

        public TextProperties TextProperties { get; } = new TextProperties();
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public double LeftIndent { get; set; }
        public double RightIndent { get; set; }
        public Size ActualSize { get; internal set; }

        public void InsertText(string text) => InsertText(new FontFamily("Helvetica"), FontStyles.Normal, FontWeights.Normal, text);

        public void InsertText(FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, string text)
        {
            var style = fontWeight.IsBold ? (fontStyle.IsItalic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold)
                : fontStyle.IsItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular;
            runs.Add((text ?? "", Fonts.Create(fontFamily.Name, TextProperties.FontSize, style)));
        }

        public void InsertLineBreak() => runs.Add((null, Fonts.Create("Helvetica", TextProperties.FontSize, XFontStyleEx.Regular)));

        public Size Measure(Size availableSize, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            measuredWidth = availableSize.Width;
            var lines = Layout(availableSize.Width);
            ActualSize = new Size(lines.Max(l => l.Width) + LeftIndent + RightIndent, lines.Sum(l => l.Height));
            return ActualSize;
        }

        internal List<Line> Layout(double availableWidth)
        {
            var width = double.IsInfinity(availableWidth) ? double.PositiveInfinity : Math.Max(0, availableWidth - LeftIndent - RightIndent);
            var lines = new List<Line> { new Line() };
            foreach (var (text, font) in runs)
            {
                var line = lines[lines.Count - 1];
                line.Height = Math.Max(line.Height, font.Size * LineSpacing);
                if (text == null)
                {
                    lines.Add(new Line());
                    continue;
                }
                foreach (var word in SplitWords(text))
                {
                    var wordWidth = Fonts.Measure(word, font);
                    if (line.Width + wordWidth > width && line.Width > 0 && word.Trim().Length > 0)
                    {
                        line = new Line { Height = font.Size * LineSpacing };
                        lines.Add(line);
                        var trimmed = word.TrimStart();
                        wordWidth = Fonts.Measure(trimmed, font);
                        line.Fragments.Add((trimmed, font, 0));
                    }
                    else
                    {
                        line.Fragments.Add((word, font, line.Width));
                    }
                    line.Width += wordWidth;
                }
            }
            foreach (var line in lines.Where(l => l.Height == 0))
                line.Height = TextProperties.FontSize * LineSpacing;
            return lines;
        }

        // Words with the spaces before them, so that measuring them one by one adds up to the whole line.
        private static IEnumerable<string> SplitWords(string text)
        {
            var start = 0;
            for (var i = 1; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == ' ' && text[i - 1] != ' ')
                {
                    yield return text.Substring(start, i - start);
                    start = i;
                }
            }
        }

        // Draws the block with its top left corner at (x, y); alignWidth is the width to align the lines in.
        internal Size Draw(XGraphics gfx, double x, double y, double availableWidth, double? alignWidth)
        {
            var lines = Layout(availableWidth);
            var contentWidth = lines.Max(l => l.Width);
            var box = (alignWidth ?? contentWidth + LeftIndent + RightIndent) - LeftIndent - RightIndent;
            var top = y;
            foreach (var line in lines)
            {
                var offset = HorizontalAlignment == HorizontalAlignment.Center ? (box - line.Width) / 2
                    : HorizontalAlignment == HorizontalAlignment.Right ? box - line.Width : 0;
                // Text is always drawn in black here. RadPdfProcessing's Block takes its text
                // colour from its own graphic properties, which this stub's Block does not have.
                foreach (var (text, font, at) in line.Fragments)
                    gfx.DrawString(text, font, XBrushes.Black, x + LeftIndent + offset + at, top + line.Height - font.Size * LineSpacing, XStringFormats.TopLeft);
                top += line.Height;
            }
            return new Size(contentWidth + LeftIndent + RightIndent, top - y);
        }

        internal double MeasuredWidth => measuredWidth ?? double.PositiveInfinity;

        internal class Line
        {
            public List<(string Text, XFont Font, double At)> Fragments { get; } = new List<(string, XFont, double)>();
            public double Width { get; set; }
            public double Height { get; set; }
        }
    }

    public class FixedContentEditor
    {
        private readonly RadFixedPage page;

        public FixedContentEditor(RadFixedPage page)
        {
            this.page = page;
        }

        public SimplePosition Position { get; } = new SimplePosition();
        public GraphicProperties GraphicProperties { get; } = new GraphicProperties();

        public void DrawBlock(Block block)
        {
            double x = Position.X, y = Position.Y, width = block.MeasuredWidth;
            var lines = block.Layout(width);
            block.ActualSize = new Size(lines.Max(l => l.Width) + block.LeftIndent + block.RightIndent, lines.Sum(l => l.Height));
            page.Content.Add(gfx => block.Draw(gfx, x, y, width, null));
        }

        public void DrawLine(Point point1, Point point2)
        {
            double x = Position.X, y = Position.Y;
            var pen = new XPen(GraphicProperties.StrokeColor.ToXColor(), GraphicProperties.StrokeThickness);
            page.Content.Add(gfx => gfx.DrawLine(pen, x + point1.X, y + point1.Y, x + point2.X, y + point2.Y));
        }

        public void DrawTable(Table table, Size availableSize)
        {
            double x = Position.X, y = Position.Y;
            page.Content.Add(gfx => table.Draw(gfx, x, y, availableSize.Width));
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing.Tables
{
    public enum BorderCollapse { Collapse, Separate }

    public class TableBorders
    {
        public TableBorders(Border all) { All = all; }
        public Border All { get; }
    }

    public class TableCellBorders
    {
        public TableCellBorders(Border left, Border top, Border right, Border bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public Border Left { get; }
        public Border Top { get; }
        public Border Right { get; }
        public Border Bottom { get; }
    }

    public class TableCellProperties
    {
        public TableCellBorders Borders { get; set; }
        public Thickness Padding { get; set; }
    }

    public class BlockCollection : IEnumerable<Block>
    {
        private readonly List<Block> blocks = new List<Block>();

        public Block AddBlock()
        {
            var block = new Block();
            blocks.Add(block);
            return block;
        }

        public IEnumerator<Block> GetEnumerator() => blocks.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableCell
    {
        public double? PreferredWidth { get; set; }
        public RgbColor Background { get; set; }
        public BlockCollection Blocks { get; } = new BlockCollection();
    }

    public class TableCellCollection : IEnumerable<TableCell>
    {
        private readonly List<TableCell> cells = new List<TableCell>();

        public TableCell AddTableCell()
        {
            var cell = new TableCell();
            cells.Add(cell);
            return cell;
        }

        public int Count => cells.Count;
        public TableCell this[int index] => cells[index];
        public IEnumerator<TableCell> GetEnumerator() => cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableRow
    {
        public TableCellCollection Cells { get; } = new TableCellCollection();
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        private readonly List<TableRow> rows = new List<TableRow>();

        public TableRow AddTableRow()
        {
            var row = new TableRow();
            rows.Add(row);
            return row;
        }

        public IEnumerator<TableRow> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table
    {
        public TableRowCollection Rows { get; } = new TableRowCollection();
        public TableBorders Borders { get; set; }
        public TableCellProperties DefaultCellProperties { get; } = new TableCellProperties();
        public double BorderSpacing { get; set; }
        public BorderCollapse BorderCollapse { get; set; }
        public TableLayoutType LayoutType { get; set; }

        // Columns with a preferred width keep it; the others share the rest of the width, by their
        // unwrapped content width (AutoFit, never wider than that) or evenly (FixedWidth).
        private double[] ColumnWidths(double availableWidth)
        {
            var padding = DefaultCellProperties.Padding;
            var columns = Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max();
            var spacing = BorderCollapse == BorderCollapse.Separate ? BorderSpacing * (columns + 1) : 0;
            var widths = new double[columns];
            var desired = new double[columns];
            for (var c = 0; c < columns; c++)
            {
                var cells = Rows.Where(r => r.Cells.Count > c).Select(r => r.Cells[c]).ToList();
                var preferred = cells.Select(cell => cell.PreferredWidth).FirstOrDefault(w => w.HasValue);
                desired[c] = cells.SelectMany(cell => cell.Blocks)
                    .Select(b => b.Layout(double.PositiveInfinity).Max(l => l.Width) + b.LeftIndent + b.RightIndent)
                    .DefaultIfEmpty(0).Max() + padding.Left + padding.Right;
                widths[c] = preferred ?? -1;
            }
            var autoColumns = Enumerable.Range(0, columns).Where(c => widths[c] < 0).ToList();
            var remaining = Math.Max(0, availableWidth - spacing - widths.Where(w => w >= 0).Sum());
            var autoDesired = autoColumns.Sum(c => desired[c]);
            foreach (var c in autoColumns)
            {
                if (double.IsInfinity(remaining))
                    widths[c] = desired[c];
                else if (LayoutType == TableLayoutType.FixedWidth)
                    widths[c] = remaining / autoColumns.Count;
                else
                    widths[c] = autoDesired <= remaining ? desired[c] : remaining * desired[c] / autoDesired;
            }
            return widths;
        }

        internal void Draw(XGraphics gfx, double x, double y, double availableWidth)
        {
            var padding = DefaultCellProperties.Padding;
            var widths = ColumnWidths(availableWidth);
            var spacing = BorderCollapse == BorderCollapse.Separate ? BorderSpacing : 0;
            var top = y + spacing;
            foreach (var row in Rows)
            {
                var heights = row.Cells.Select((cell, c) => cell.Blocks
                    .Sum(b => b.Layout(widths[c] - padding.Left - padding.Right).Sum(l => l.Height)) + padding.Top + padding.Bottom).ToList();
                var rowHeight = heights.DefaultIfEmpty(0).Max();
                var left = x + spacing;
                for (var c = 0; c < row.Cells.Count; c++)
                {
                    var cell = row.Cells[c];
                    if (cell.Background != null)
                        gfx.DrawRectangle(new XSolidBrush(cell.Background.ToXColor()), left, top, widths[c], rowHeight);
                    var contentWidth = widths[c] - padding.Left - padding.Right;
                    var alignment = cell.Blocks.Select(b => b.VerticalAlignment).FirstOrDefault();
                    var blockTop = top + padding.Top + (alignment == VerticalAlignment.Bottom ? rowHeight - heights[c]
                        : alignment == VerticalAlignment.Center ? (rowHeight - heights[c]) / 2 : 0);
                    foreach (var block in cell.Blocks)
                        blockTop += block.Draw(gfx, left + padding.Left, blockTop, contentWidth, contentWidth).Height;
                    var borders = DefaultCellProperties.Borders;
                    if (borders != null)
                    {
                        DrawBorder(gfx, borders.Left, left, top, left, top + rowHeight);
                        DrawBorder(gfx, borders.Top, left, top, left + widths[c], top);
                        DrawBorder(gfx, borders.Right, left + widths[c], top, left + widths[c], top + rowHeight);
                        DrawBorder(gfx, borders.Bottom, left, top + rowHeight, left + widths[c], top + rowHeight);
                    }
                    left += widths[c] + spacing;
                }
                top += rowHeight + spacing;
            }
            if (Borders?.All != null)
                gfx.DrawRectangle(new XPen(Borders.All.Color.ToXColor(), Borders.All.Thickness), x, y, widths.Sum() + spacing * (widths.Length + 1), top - y);
        }

        private static void DrawBorder(XGraphics gfx, Border border, double x1, double y1, double x2, double y2)
        {
            if (border != null && border.Thickness > 0)
                gfx.DrawLine(new XPen(border.Color.ToXColor(), border.Thickness), x1, y1, x2, y2);
        }
    }
}
