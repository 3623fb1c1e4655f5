namespace FenvoRo
{
	public partial class SendMessageGuardian
	{
		protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager ToolkitScriptManager1;
		protected System.Web.UI.WebControls.ImageButton CloseButton;
		protected System.Web.UI.WebControls.Label SMSSendHeaderLbl;
		protected System.Web.UI.WebControls.Label SMSPopupHelpLbl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl MissingNumberRow;
		protected System.Web.UI.WebControls.Label MissingNumbersLbl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NeverReceiveSMS;
		protected System.Web.UI.WebControls.Label lblNeverReceiveSMS;
		protected System.Web.UI.WebControls.Label SMSTemplateLbl;
		protected System.Web.UI.WebControls.DropDownList SMSTemplates;
		protected System.Web.UI.WebControls.Label SMSMessageLbl;
		protected System.Web.UI.WebControls.TextBox SMSText;
		protected System.Web.UI.WebControls.Label SMSAmount;
		protected System.Web.UI.WebControls.Label SMSNumberOfCharsUsedLabel;
		protected System.Web.UI.WebControls.Label SMSEncoding;
		protected System.Web.UI.WebControls.Label SendSMSStatus;
		protected System.Web.UI.WebControls.GridView ResultGridView;
		protected System.Web.UI.WebControls.Button SendSMSButton;
		protected System.Web.UI.WebControls.Label lblInformationAboutGuardians;
		protected System.Web.UI.WebControls.Button ShowWaitPopup;
		protected System.Web.UI.WebControls.Panel WaitPopup;
		protected System.Web.UI.WebControls.Label WaitTextLbl;
		protected AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
		protected System.Web.UI.WebControls.Button ErrorButton;
		protected System.Web.UI.WebControls.Panel ErrorPopup;
		protected System.Web.UI.WebControls.Label lblErrorHeader;
		protected System.Web.UI.WebControls.Label lblErrorMessage;
		protected System.Web.UI.WebControls.Button btnErrorClose;
		protected AjaxControlToolkit.ModalPopupExtender ErrorDialog;
		protected System.Web.UI.WebControls.Button ChangeConfirmOK;
		protected System.Web.UI.WebControls.Panel ChangeConfirmPopup;
		protected System.Web.UI.WebControls.Label ConfirmHeaderText;
		protected System.Web.UI.WebControls.Label ConfirmText;
		protected System.Web.UI.WebControls.Button ChangeConfirm_Close;
		protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
		protected Telerik.Web.UI.RadCodeBlock rcbScripts;
	}
}
