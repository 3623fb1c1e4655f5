namespace FenvoRo
{
    public partial class BigPictPage
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlImage userPict;
    }
}
