namespace FenvoRo
{
    public partial class ChangeUsernameSLI
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ContentHolder;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label lblChangeUsernameHeader;
        protected global::System.Web.UI.WebControls.Label lblChangeUsernameHelpline;
        protected global::System.Web.UI.WebControls.Label lblChooseType;
        protected global::System.Web.UI.WebControls.RadioButton chkStudent;
        protected global::System.Web.UI.WebControls.RadioButton chkEmployee;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailUsernameLbl;
        protected global::System.Web.UI.WebControls.TextBox txtOldUsername;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailCellNumberLbl;
        protected global::System.Web.UI.WebControls.TextBox txtNewUsername;
        protected global::System.Web.UI.WebControls.Button btnChangeUsername;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected global::System.Web.UI.WebControls.CheckBox CloseConfirm;
        protected global::System.Web.UI.WebControls.Button CloseWindow;
    }
}
