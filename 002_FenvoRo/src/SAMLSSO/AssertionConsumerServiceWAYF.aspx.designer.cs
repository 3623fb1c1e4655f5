namespace FenvoRo
{
    public partial class AssertionConsumerServiceWAYF
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
