namespace FenvoRo
{
    public partial class PrintGrades
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PrintPage;
    }
}
