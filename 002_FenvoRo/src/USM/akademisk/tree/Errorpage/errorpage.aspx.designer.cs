namespace FenvoRo
{
    public partial class errorpage
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Label LblBugHeader;
        protected global::System.Web.UI.WebControls.Label LblSorryText;
        protected global::System.Web.UI.WebControls.Label ErrorMessageBox;
        protected global::System.Web.UI.WebControls.Label CurrentTime;
        protected global::System.Web.UI.WebControls.Label LblBackText;
        protected global::System.Web.UI.WebControls.Label LblLinkText;
        protected global::System.Web.UI.WebControls.Label LblBugExplain;
    }
}
