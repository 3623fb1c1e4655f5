namespace FenvoRo
{
    public partial class GUPrintPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlTitle PageTitle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label TemplateLabel;
        protected global::System.Web.UI.WebControls.Label ExplanationText;
        protected global::System.Web.UI.WebControls.Label FullNameHeader;
        protected global::System.Web.UI.WebControls.Label FullNameLbl;
        protected global::System.Web.UI.WebControls.Label ValidHeader;
        protected global::System.Web.UI.WebControls.Label ValidLbl;
        protected global::System.Web.UI.WebControls.Label LoginHeader;
        protected global::System.Web.UI.WebControls.Label LoginLbl;
        protected global::System.Web.UI.WebControls.Label DomainHeader;
        protected global::System.Web.UI.WebControls.Label DomainLbl;
        protected global::System.Web.UI.WebControls.Label PasswordHeader;
        protected global::System.Web.UI.WebControls.Label PasswordLbl;
    }
}
