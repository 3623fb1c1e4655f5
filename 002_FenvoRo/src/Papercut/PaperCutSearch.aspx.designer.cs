namespace FenvoRo
{
    public partial class PaperCutSearch
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;

        protected global::System.Web.UI.WebControls.ImageButton CloseButton;

        protected global::System.Web.UI.WebControls.Label lblPaperCutHeader;

        protected global::System.Web.UI.WebControls.Label lblPaperCutHelp;

        protected global::System.Web.UI.WebControls.Label lblPaperCutId;

        protected global::System.Web.UI.WebControls.TextBox txtPaperCutId;

        protected global::System.Web.UI.WebControls.Button btnSearchByPaperCutId;

        protected global::System.Web.UI.WebControls.Label lblResult;

        protected global::System.Web.UI.WebControls.ListBox SearchResult;

        protected global::System.Web.UI.WebControls.Button btnDeletePapercutUser;

        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;

        protected global::System.Web.UI.WebControls.Panel WaitPopup;

        protected global::System.Web.UI.WebControls.Label WaitTextLbl;

        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;

        protected global::Telerik.Web.UI.RadCodeBlock rcbScripts;
    }
}
