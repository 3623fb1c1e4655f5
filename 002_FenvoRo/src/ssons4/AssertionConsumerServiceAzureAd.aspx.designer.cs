namespace FenvoRo
{
    public partial class AssertionConsumerServiceAzureAd
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label UserVariablesObject;
    }
}
