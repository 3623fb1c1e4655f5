namespace FenvoRo
{
    public partial class Frontpage_Default
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label welcome_text;
        protected global::System.Web.UI.WebControls.Label support_header;
        protected global::System.Web.UI.WebControls.Label support_body;
        protected global::System.Web.UI.WebControls.Label user_info;
        protected global::System.Web.UI.WebControls.Label SMSHeader;
        protected global::System.Web.UI.HtmlControls.HtmlTable SMSWarningTable;
        protected global::System.Web.UI.WebControls.Image WarningImg;
        protected global::System.Web.UI.WebControls.Label SMSstatus_text;
        protected global::System.Web.UI.WebControls.HyperLink SMSLogLink;
        protected global::System.Web.UI.WebControls.Label UserFunctionHeader;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Button ShowChangePasswordButton;
        protected global::System.Web.UI.WebControls.Panel ChangePasswordPopup;
        protected global::System.Web.UI.HtmlControls.HtmlIframe ChangePassword_iFrame;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangePasswordDialog;
        protected global::System.Web.UI.WebControls.Button ShowChangeSMSEmailButton;
        protected global::System.Web.UI.WebControls.Panel ChangeSMSEmailPopup;
        protected global::System.Web.UI.HtmlControls.HtmlIframe changeSMSEmail_iFrame;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeSMSEmailDialog;
        protected global::System.Web.UI.WebControls.Button ShowChangeSMSSubscription;
        protected global::System.Web.UI.WebControls.Panel ChangeSMSSubscriptionPopup;
        protected global::System.Web.UI.HtmlControls.HtmlIframe ChangeSMSSubscription_iFrame;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeSMSSubscriptionDialog;
        protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected global::System.Web.UI.WebControls.Button NotloggedOutOK;
        protected global::System.Web.UI.WebControls.Panel NotLoggedOutPopup;
        protected global::System.Web.UI.WebControls.Label NotloggedOutHeader;
        protected global::System.Web.UI.WebControls.Label NotloggedOutText;
        protected global::System.Web.UI.WebControls.Button NotloggedOut_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender NotLoggedOutDialog;
        protected global::System.Web.UI.WebControls.Button ShowButton;
        protected global::System.Web.UI.WebControls.Panel TimeoutPopup;
        protected global::System.Web.UI.WebControls.Label SessionTimeoutHeaderTextLbl;
        protected global::System.Web.UI.WebControls.Label SessionTimeoutLabel;
        protected global::System.Web.UI.WebControls.Button TimeOut_OKButton;
        protected global::AjaxControlToolkit.ModalPopupExtender sessionTimeout;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IconHolder;
    }
}
