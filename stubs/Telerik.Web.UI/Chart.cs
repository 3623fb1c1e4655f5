// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the HTML chart, radial gauge and bar code. The chart renders its series as a table
// (one column per category, one row per series); the gauge renders a meter; the bar code
// hands its text to ZXing.Net and renders the SVG it draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.HtmlChart.PlotArea;

namespace Telerik.Web.UI
{
    public class SeriesItem
    {
        public SeriesItem() { }

        public SeriesItem(decimal? yValue) => YValue = yValue;

        public decimal? YValue { get; set; }

        public string Name { get; set; }
    }

    public class SeriesItemCollection : List<SeriesItem>
    {
        public void Add(decimal? yValue) => Add(new SeriesItem(yValue));
    }

    /// <summary>One series of values; with DataFieldY its values come from the chart's data source.</summary>
    public abstract class SeriesBase
    {
        public string Name { get; set; } = "";

        public string DataFieldY { get; set; }

        public bool Stacked { get; set; }

        public SeriesItemCollection SeriesItems { get; } = new SeriesItemCollection();

        public SeriesItemCollection Items => SeriesItems;

        public SeriesAppearance Appearance { get; } = new SeriesAppearance();

        public LabelsAppearance LabelsAppearance { get; } = new LabelsAppearance();

        public TooltipsAppearance TooltipsAppearance { get; } = new TooltipsAppearance();

        public MarkersAppearance MarkersAppearance { get; } = new MarkersAppearance();
    }

    public class AreaSeries : SeriesBase { }

    public class ColumnSeries : SeriesBase { }

    /// <summary>A ring of named parts; each item is one part.</summary>
    public class DonutSeries : SeriesBase { }

    public class AxisItem
    {
        public AxisItem() { }

        public AxisItem(string labelText) => LabelText = labelText;

        public string LabelText { get; set; } = "";
    }

    public class AxisItemCollection : List<AxisItem>
    {
        public void Add(string labelText) => Add(new AxisItem(labelText));
    }

    public class Axis
    {
        public AxisItemCollection Items { get; } = new AxisItemCollection();

        /// <summary>The data field whose values label the categories when the chart is data bound.</summary>
        public string DataLabelsField { get; set; }

        public AxisLabelsAppearance LabelsAppearance { get; } = new AxisLabelsAppearance();

        public AxisGridLines MinorGridLines { get; } = new AxisGridLines();
    }

    public class PlotArea
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<SeriesBase> Series { get; } = new List<SeriesBase>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Axis XAxis { get; } = new Axis();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Axis YAxis { get; } = new Axis();
    }

    public class RangeSelector
    {
        public DateTime? From { get; set; }

        public DateTime? To { get; set; }
    }

    public class Navigator
    {
        public RangeSelector RangeSelector { get; } = new RangeSelector();
    }

    /// <summary>A chart of its series, rendered as a table of values.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadHtmlChart : WebControl
    {
        private object dataSource;

        /// <summary>
        /// This stub renders a server-side HTML table, while Telerik's RadHtmlChart draws the chart
        /// in the browser by client script. Here only the range selector's dates (as a caption) and
        /// the tooltip DataFormatString (as a cell title) affect the output. Fill colours, labels,
        /// markers, Stacked, ClientTemplate, label rotation and grid lines are kept but never
        /// drawn.
        /// </summary>
        public RadHtmlChart() : base(HtmlTextWriterTag.Table) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public PlotArea PlotArea { get; } = new PlotArea();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Navigator Navigator { get; } = new Navigator();

        public object DataSource
        {
            get => dataSource;
            set => dataSource = value;
        }

        /// <summary>Fills the data-bound series and category labels from DataSource.</summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            if (dataSource == null) return;
            var rows = DataRows.Of(dataSource).Cast<object>().ToList();
            if (!string.IsNullOrEmpty(PlotArea.XAxis.DataLabelsField))
            {
                PlotArea.XAxis.Items.Clear();
                foreach (var row in rows) PlotArea.XAxis.Items.Add(DataRows.Field(row, PlotArea.XAxis.DataLabelsField));
            }
            foreach (var series in PlotArea.Series.Where(s => !string.IsNullOrEmpty(s.DataFieldY)))
            {
                series.Items.Clear();
                foreach (var row in rows)
                {
                    var text = DataRows.Field(row, series.DataFieldY);
                    series.Items.Add(text.Length == 0 ? (decimal?)null : Convert.ToDecimal(text, CultureInfo.CurrentCulture));
                }
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var range = Navigator.RangeSelector;
            if (range.From.HasValue || range.To.HasValue)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Caption);
                writer.WriteEncodedText(range.From?.ToShortDateString() + " - " + range.To?.ToShortDateString());
                writer.RenderEndTag();
            }
            int columns = Math.Max(PlotArea.XAxis.Items.Count, PlotArea.Series.Select(s => s.Items.Count).DefaultIfEmpty(0).Max());
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            Cell(writer, HtmlTextWriterTag.Th, "");
            for (int i = 0; i < columns; i++)
            {
                var label = i < PlotArea.XAxis.Items.Count ? PlotArea.XAxis.Items[i].LabelText : null;
                var named = PlotArea.Series.Select(s => i < s.Items.Count ? s.Items[i].Name : null).FirstOrDefault(n => n != null);
                Cell(writer, HtmlTextWriterTag.Th, label ?? named ?? (i + 1).ToString());
            }
            writer.RenderEndTag();
            foreach (var series in PlotArea.Series)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                Cell(writer, HtmlTextWriterTag.Th, series.Name);
                for (int i = 0; i < columns; i++)
                {
                    var value = i < series.Items.Count ? series.Items[i].YValue : null;
                    var text = value?.ToString("0.##", CultureInfo.CurrentCulture) ?? "";
                    if (value.HasValue && !string.IsNullOrEmpty(series.TooltipsAppearance.DataFormatString))
                        writer.AddAttribute(HtmlTextWriterAttribute.Title, string.Format(series.TooltipsAppearance.DataFormatString, text));
                    Cell(writer, HtmlTextWriterTag.Td, text);
                }
                writer.RenderEndTag();
            }
        }

        private static void Cell(HtmlTextWriter writer, HtmlTextWriterTag tag, string text)
        {
            writer.RenderBeginTag(tag);
            writer.WriteEncodedText(text ?? "");
            writer.RenderEndTag();
        }
    }

    public class GaugePointer
    {
        public decimal Value { get; set; }
    }

    /// <summary>A round gauge: renders its pointer's value as a meter between Min and Max.</summary>
    public class RadRadialGauge : WebControl
    {
        /// <summary>
        /// This stub renders a plain HTML meter element with the pointer value as its text, while
        /// Telerik's radial gauge draws a dial with its pointer by client script.
        /// </summary>
        public RadRadialGauge() : base("meter") { }

        public GaugePointer Pointer { get; } = new GaugePointer();

        public decimal Min { get; set; }

        public decimal Max { get; set; } = 100;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("min", Min.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute("max", Max.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Pointer.Value.ToString(CultureInfo.InvariantCulture));
        }

        protected override void RenderContents(HtmlTextWriter writer) =>
            writer.WriteEncodedText(Pointer.Value.ToString("0.#", CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// This stub has only four symbologies, while Telerik's BarcodeType has many more, such as
    /// Code93, EAN8, UPCA, PDF417 and DataMatrix.
    /// </summary>
    public enum BarcodeType { QRCode, Code128, Code39, EAN13 }

    /// <summary>A bar code of Text, drawn as SVG by ZXing.Net.</summary>
    public class RadBarcode : WebControl
    {
        public RadBarcode() : base(HtmlTextWriterTag.Div) { }

        public string Text { get; set; } = "";

        public BarcodeType Type { get; set; } = BarcodeType.Code128;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Text.Length == 0) return;
            var format = Type == BarcodeType.QRCode ? ZXing.BarcodeFormat.QR_CODE
                : Type == BarcodeType.Code39 ? ZXing.BarcodeFormat.CODE_39
                : Type == BarcodeType.EAN13 ? ZXing.BarcodeFormat.EAN_13
                : ZXing.BarcodeFormat.CODE_128;
            int width = Width.IsEmpty ? 200 : (int)Width.Value;
            int height = Height.IsEmpty ? (Type == BarcodeType.QRCode ? width : 80) : (int)Height.Value;
            // This stub draws the bar code with ZXing.Net as inline SVG, while Telerik's
            // RadBarcode draws it with its own encoder.
            var svg = new ZXing.BarcodeWriterSvg
            {
                Format = format,
                Options = new ZXing.Common.EncodingOptions { Width = width, Height = height, Margin = 1 }
            }.Write(Text);
            writer.Write(svg.Content.Substring(svg.Content.IndexOf("<svg", StringComparison.Ordinal)));
        }
    }
}

namespace Telerik.Web.UI.HtmlChart.PlotArea
{
    public class SeriesAppearance
    {
        public FillStyle FillStyle { get; } = new FillStyle();
    }

    public class FillStyle
    {
        public Color BackgroundColor { get; set; }
    }

    public class LabelsAppearance
    {
        public bool Visible { get; set; } = true;
    }

    public class TooltipsAppearance
    {
        public string ClientTemplate { get; set; }

        public string DataFormatString { get; set; }
    }

    public class MarkersAppearance
    {
        public bool Visible { get; set; } = true;
    }

    public class AxisLabelsAppearance
    {
        public int RotationAngle { get; set; }
    }

    public class AxisGridLines
    {
        public bool Visible { get; set; } = true;
    }
}
