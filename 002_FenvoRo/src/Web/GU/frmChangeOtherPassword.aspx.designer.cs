namespace FenvoRo
{
    public partial class changeOtherPassword
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::Telerik.Web.UI.RadCodeBlock rcbScripts;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainContent;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label ChangeOtherPasswordHeaderLbl;
        protected global::System.Web.UI.WebControls.Label ChangeOtherPasswordHelpLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ShowChangePasswword;
        protected global::System.Web.UI.WebControls.CheckBox ShowChangePasswordAtNextLogon;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow EnterPassword;
        protected global::System.Web.UI.WebControls.TextBox TxtBoxPassword;
        protected global::System.Web.UI.WebControls.GridView ResultGridView;
        protected global::System.Web.UI.WebControls.ListBox ResetPasswordForGroups;
        protected global::System.Web.UI.WebControls.Button ChangeOtherPasswordButton;
        protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Print;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_SendSMS;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;
        protected global::System.Web.UI.WebControls.Panel WaitPopup;
        protected global::System.Web.UI.WebControls.Label WaitTextLbl;
        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected global::System.Web.UI.WebControls.Label UserNameLabel;
        protected global::System.Web.UI.WebControls.Label TemplateNameLabel;
        protected global::System.Web.UI.WebControls.CheckBox DisabledUsers;
        protected global::System.Web.UI.WebControls.TextBox NewPassword;
        protected global::System.Web.UI.WebControls.CheckBox CloseConfirm;
        protected global::System.Web.UI.WebControls.Button SendSMSButton_Action;
        protected global::System.Web.UI.WebControls.Button PrintButton_Action;
        protected global::System.Web.UI.WebControls.Button btnShowError;
        protected global::System.Web.UI.WebControls.Panel showErrorPanel;
        protected global::System.Web.UI.WebControls.Label lblErrorHeadline;
        protected global::System.Web.UI.WebControls.Label lblErrorText;
        protected global::System.Web.UI.WebControls.Button btnErrorOK;
        protected global::AjaxControlToolkit.ModalPopupExtender ShowError;
    }
}
