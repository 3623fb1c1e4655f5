namespace FenvoRo
{
    public partial class SMSAlert
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label SMSAlertHeaderLbl;
        protected global::System.Web.UI.WebControls.Label SMSAlertHelpLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl WarningBox;
        protected global::System.Web.UI.WebControls.LinkButton lbOpenAlarmsPopup;
        protected global::System.Web.UI.WebControls.Label SMSAlertAddressLbl;
        protected global::System.Web.UI.WebControls.DropDownList SMSAlertAddress;
        protected global::System.Web.UI.WebControls.Label SMSAlertMsgLbl;
        protected global::System.Web.UI.WebControls.DropDownList SMSAlertMsg;
        protected global::System.Web.UI.WebControls.Label SMSAlertTextLbl;
        protected global::System.Web.UI.WebControls.TextBox SMSText;
        protected global::System.Web.UI.WebControls.Label SMSAmount;
        protected global::System.Web.UI.WebControls.Label SMSNumberOfCharsUsedLabel;
        protected global::System.Web.UI.WebControls.Label SMSEncoding;
        protected global::System.Web.UI.WebControls.GridView ResultGridView;
        protected global::System.Web.UI.WebControls.Button SendSMSAlertButton;
        protected global::System.Web.UI.WebControls.Button TextHighlightBtn;
        protected global::System.Web.UI.WebControls.Panel TextHighlightPanel;
        protected global::System.Web.UI.WebControls.Label LblReplaceUCS2;
        protected global::System.Web.UI.WebControls.Label LblHelperUCS2;
        protected global::System.Web.UI.WebControls.Button BtnReplaceUCS2;
        protected global::System.Web.UI.WebControls.Button BtnCancel;
        protected global::AjaxControlToolkit.ModalPopupExtender TextHighlightDialog;
        protected global::System.Web.UI.WebControls.Button ConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button Confirm_Cancel;
        protected global::System.Web.UI.WebControls.Button Confirm_OK;
        protected global::AjaxControlToolkit.ModalPopupExtender ConfirmDialog;
        protected global::System.Web.UI.WebControls.Button ConfirmOK2;
        protected global::System.Web.UI.WebControls.Panel ConfirmPopup2;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText2;
        protected global::System.Web.UI.WebControls.Button Confirm_Cancel2;
        protected global::System.Web.UI.WebControls.Button Confirm_OK2;
        protected global::AjaxControlToolkit.ModalPopupExtender ConfirmDialog2;
        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;
        protected global::System.Web.UI.WebControls.Panel WaitPopup;
        protected global::System.Web.UI.WebControls.Label WaitTextLbl;
        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected global::System.Web.UI.WebControls.Button WarningButton;
        protected global::System.Web.UI.WebControls.Panel WarningPopup;
        protected global::System.Web.UI.WebControls.Label WarningHeaderLbl;
        protected global::System.Web.UI.WebControls.Button OKWarning;
        protected global::AjaxControlToolkit.ModalPopupExtender WarningDialog;
        protected global::System.Web.UI.WebControls.Button SendAlert;
        protected global::System.Web.UI.WebControls.Button CloseWindow;
        protected global::System.Web.UI.WebControls.Button btnAlarmsPopup;
        protected global::System.Web.UI.WebControls.Panel AlarmsPopup;
        protected global::System.Web.UI.WebControls.Label lblAlarmsPopupHeadline;
        protected global::System.Web.UI.WebControls.Label lblWarningMessage;
        protected global::System.Web.UI.WebControls.Button btnCloseAlarmsPopup;
        protected global::AjaxControlToolkit.ModalPopupExtender AlarmsPopupDialog;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox AllowUCS2;
        protected global::Telerik.Web.UI.RadCodeBlock rcbScripts;
    }
}
