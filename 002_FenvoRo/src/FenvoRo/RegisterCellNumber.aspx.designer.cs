namespace FenvoRo
{
    public partial class RegisterCellNumber
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ContentHolder;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailPopupHeaderLbl;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailPopupHelpLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow UsernameSection;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailUsernameLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeSMSEmailCurrentUsernameLbl;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailCellNumberLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeSMSEmailCellNumber;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow EmailSection;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailExtEmailLbl;
        protected global::System.Web.UI.WebControls.TextBox ChangeSMSEmailExtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow InternationalNumbersSection;
        protected global::System.Web.UI.WebControls.Label ChangeSMSEmailCellNumberInternationalLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow AllowSMSSection;
        protected global::System.Web.UI.WebControls.CheckBox DontAllowSMSCheckbox;
        protected global::System.Web.UI.WebControls.Button ChangeSMSEmailUpdateButton;
        protected global::System.Web.UI.WebControls.Button ChangeSMSEmailRemoveButton;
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
