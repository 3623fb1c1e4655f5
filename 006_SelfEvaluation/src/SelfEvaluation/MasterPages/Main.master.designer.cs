namespace SelfEvaluation.MasterPages
{
    public partial class Main
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm mainForm;

        protected global::System.Web.UI.WebControls.HyperLink hlLogout;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder pageBodyContentPlaceHolder;
    }
}
