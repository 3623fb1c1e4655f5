namespace FenvoRo
{

    public partial class WebActivity
    {
        protected global::Telerik.Web.UI.RadHtmlChart WebActivityChart;

        protected global::Telerik.Web.UI.RadHtmlChart WebActivityDistributionChart;
    }
}
