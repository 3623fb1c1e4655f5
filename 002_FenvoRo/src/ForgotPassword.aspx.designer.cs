namespace FenvoRo
{
    public partial class ForgotPassword
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl myBody;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanel1;

        protected global::Telerik.Web.UI.RadScriptManager RADScriptMan;

        protected global::System.Web.UI.WebControls.Image imgLogo;

        protected global::System.Web.UI.WebControls.Label lblTitle;

        protected global::System.Web.UI.WebControls.HiddenField hfvLanguage;

        protected global::System.Web.UI.WebControls.Button btnChangeLanguage;

        protected global::System.Web.UI.WebControls.Label lblForUsername;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.Label lblForOldPassword;

        protected global::System.Web.UI.WebControls.TextBox txtOldPassword;

        protected global::System.Web.UI.WebControls.Label lblForPassword;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.Label lblForReenteredPassword;

        protected global::System.Web.UI.WebControls.TextBox txtReenteredPassword;

        protected global::System.Web.UI.WebControls.Button btnChangePassword;

        protected global::System.Web.UI.WebControls.Label lblHeadline;

        protected global::System.Web.UI.WebControls.Label lblPasswordPolicy;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ForgotPasswordDiv;

        protected global::System.Web.UI.WebControls.Label lblBtnback;

        protected global::System.Web.UI.WebControls.CheckBox WantSMSConfirmation;

        protected global::System.Web.UI.WebControls.Button SendSMSConfirmation;

        protected global::System.Web.UI.WebControls.Button btnGoToLogin;

        protected global::Telerik.Web.UI.RadNotification notify;

        protected global::System.Web.UI.UpdatePanel panel2;

        protected global::Telerik.Web.UI.RadNotification radShowInformation;
    }
}
