namespace FenvoRo
{
    public partial class ApproveGroupFolders
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label module_text;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Button NoneSelectedButton;
        protected global::System.Web.UI.WebControls.Panel NoneSelectedPopup;
        protected global::System.Web.UI.WebControls.Label NoneSelectedHeaderLbl;
        protected global::System.Web.UI.WebControls.Label NoneSelectedTextLbl;
        protected global::System.Web.UI.WebControls.Button NoneConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender NoneSelectedDialog;
        protected global::System.Web.UI.WebControls.Table Table1;
        protected global::System.Web.UI.WebControls.Label GroupListHeaderLbl;
        protected global::System.Web.UI.WebControls.ListBox GroupNames;
        protected global::System.Web.UI.WebControls.Button Yes;
        protected global::System.Web.UI.WebControls.Button No;
        protected global::System.Web.UI.WebControls.Button ViewMembers;
        protected global::System.Web.UI.WebControls.Button Create;
        protected global::System.Web.UI.WebControls.Button ChangeGroup;
        protected global::System.Web.UI.WebControls.Button Delete;
        protected global::System.Web.UI.WebControls.Label UserListHeaderLbl;
        protected global::System.Web.UI.WebControls.ListBox UserNames;
    }
}
