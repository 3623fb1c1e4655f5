namespace FenvoRo
{
    public partial class ChangeSelfPassword
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label ChangeYourPasswordPopupHeaderLbl;
        protected global::System.Web.UI.WebControls.Panel PasswordRequirementRules;
        protected global::System.Web.UI.WebControls.Label ChangeYourPasswordHelpTextLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow OldPasswordSection;
        protected global::System.Web.UI.WebControls.Label ChangeYourPasswordOldPassLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeYourPasswordOldPass;
        protected global::System.Web.UI.WebControls.Label ChangeYourPasswordNewPassLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeYourPasswordNewPass;
        protected global::System.Web.UI.WebControls.Label ChangeYourPasswordNewPassRepeatLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeYourPasswordNewPassRepeat;
        protected global::System.Web.UI.WebControls.TextBox txtGraphToken;
        protected global::System.Web.UI.WebControls.Button ChangePassword_OKButton;
        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;
        protected global::System.Web.UI.WebControls.Panel WaitPopup;
        protected global::System.Web.UI.WebControls.Label WaitTextLbl;
        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected global::System.Web.UI.WebControls.CheckBox CloseConfirm;
        protected global::System.Web.UI.WebControls.Button CloseWindow;
        protected global::Telerik.Web.UI.RadNotification RadErrorHandling;
    }
}
