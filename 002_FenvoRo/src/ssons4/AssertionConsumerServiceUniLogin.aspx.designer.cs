namespace FenvoRo
{
    public partial class AssertionConsumerServiceUniLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
