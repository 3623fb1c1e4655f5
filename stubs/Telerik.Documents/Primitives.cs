// Stands in for Telerik Document Processing (RadPdfProcessing, .NET Standard build): the sizes,
// points, fonts and units the guardian site's PDF report is written with. Lengths are device
// independent pixels (1/96 inch), as Unit.PointToDip converts to.
namespace Telerik.Documents.Primitives
{
    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
}

namespace Telerik.Documents.Core.Fonts
{
    public class FontFamily
    {
        public FontFamily(string familyName) { Name = familyName; }
        public string Name { get; }
    }

    public struct FontStyle
    {
        internal FontStyle(bool italic) { IsItalic = italic; }
        internal bool IsItalic { get; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal => new FontStyle(false);
        public static FontStyle Italic => new FontStyle(true);
    }

    public struct FontWeight
    {
        internal FontWeight(int weight) { Weight = weight; }
        internal int Weight { get; }
        internal bool IsBold => Weight >= 600;
    }

    /// <summary>
    /// This stub offers only Normal, Bold and Heavy, while the library's FontWeights has the full
    /// WPF-style range from Thin to ExtraBlack, including Light, Medium and SemiBold.
    /// </summary>
    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Bold => new FontWeight(700);
        public static FontWeight Heavy => new FontWeight(900);
    }
}

namespace Telerik.Windows.Documents.Media
{
    public static class Unit
    {
        public static double PointToDip(double points) => points * 96d / 72d;
        public static double DipToPoint(double dips) => dips * 72d / 96d;
    }
}
