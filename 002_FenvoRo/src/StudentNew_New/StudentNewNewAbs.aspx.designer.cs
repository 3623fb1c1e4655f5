namespace FenvoRo
{
    public partial class StudentNewNewAbs
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.HtmlControls.HtmlLink VendorCssLink;

        protected global::System.Web.UI.HtmlControls.HtmlLink MainCssLink;
    }
}
