/*
 * Chart data points. ChartItem pairs a value with its source label, colour and exploded flag, and
 * BarCharitem holds four float values for one week.
 */
using System.Web;

namespace GuardianMVC.Models.Charts
{
    public class ChartItem
    {
        public int Value { get; set; }
        public string Source { get; set; }
        public string Color { get; set; }
        public bool Exploded { get; set; }
    }

    public class BarCharitem
    {
        public float Value1 { get; set; }
        public float Value2 { get; set; }
        public float Value3 { get; set; }
        public float Value4 { get; set; }
        public int Week { get; set; }

    }


}
