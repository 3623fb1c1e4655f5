namespace FenvoRo
{
    public partial class PrintPagePrint
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
