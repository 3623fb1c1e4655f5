namespace FenvoRo
{
    public partial class UMSLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlElement htmlMain;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl myBody;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Telerik.Web.UI.RadScriptManager RADScriptMan;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanel1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl loginForm;

        protected global::System.Web.UI.WebControls.Image imgLogo;

        protected global::System.Web.UI.WebControls.Label lblTitle;

        protected global::System.Web.UI.WebControls.HiddenField hfvLanguage;

        protected global::System.Web.UI.WebControls.Button btnChangeLanguage;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl forms_login;

        protected global::System.Web.UI.WebControls.Label lblHelpTextForUsername;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.Label lblHelpTextForPassword;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRememberMe;

        protected global::System.Web.UI.WebControls.CheckBox chkRememberMe;

        protected global::System.Web.UI.WebControls.Label lblbRememberMe;

        protected global::System.Web.UI.WebControls.Button btnLogin;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl WindowsAndSSO;

        protected global::System.Web.UI.WebControls.Label lblSelectLoginMethod;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl WindowsAuth;

        protected global::System.Web.UI.WebControls.Button btnWindowsAuth;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ssoOptions;

        protected global::System.Web.UI.WebControls.Button btnUniLogin;

        protected global::System.Web.UI.WebControls.Button btnWAYF;

        protected global::System.Web.UI.WebControls.Button btnADFS;

        protected global::System.Web.UI.WebControls.Button btnAzureAd;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ScriveMitID_LoginHolder;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ScriveMitID;

        protected global::System.Web.UI.WebControls.Button btnScrive_MitID;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ScriveMitID_Erhverv;

        protected global::System.Web.UI.WebControls.Button btnScrive_MitIDErhverv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ForgotPassword;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor ForgotPasswordHref;

        protected global::System.Web.UI.WebControls.Label btnForgotPassword;

        protected global::Telerik.Web.UI.RadNotification notify;
    }
}
