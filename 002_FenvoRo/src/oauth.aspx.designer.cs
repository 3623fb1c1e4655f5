namespace FenvoRo
{
    public partial class oauth
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
