namespace FenvoRo
{
    public partial class Site
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTitle PageTitle;
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::Telerik.Web.UI.RadScriptBlock rsbResizeFunctions;
        protected global::Telerik.Web.UI.RadScriptBlock rsbShowNotify;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headPlaceholder;
        protected global::System.Web.UI.HtmlControls.HtmlForm MasterForm;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IncompBrowserBanner1;
        protected global::System.Web.UI.WebControls.TextBox showedIncompBrowserStatus;
        protected global::Telerik.Web.UI.RadNotification RadNotifyBrowserIncomp;
        protected global::Telerik.Web.UI.RadNotification RadErrorHandling;
        protected global::System.Web.UI.WebControls.ImageButton logo;
        protected global::System.Web.UI.WebControls.HyperLink lblDisplaySchoolName;
        protected global::System.Web.UI.WebControls.Label lblSchoolAddress;
        protected global::System.Web.UI.WebControls.HyperLink LogOutLink;
        protected global::System.Web.UI.WebControls.HyperLink LogInLink;
        protected global::System.Web.UI.WebControls.ImageButton Language_danish;
        protected global::System.Web.UI.WebControls.ImageButton Language_english;
        protected global::System.Web.UI.WebControls.ImageButton Language_No;
        protected global::System.Web.UI.WebControls.ImageButton Language_Fo;
        protected global::System.Web.UI.WebControls.ImageButton Language_Gl;
        protected global::System.Web.UI.WebControls.ImageButton Language_De;
        protected global::System.Web.UI.WebControls.ImageButton Help_button;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder FunctionMenu;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HelpContent;
        protected global::System.Web.UI.WebControls.ImageButton login_button;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl back_button;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl home_button;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder WarningBoxForSMSAlert;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell contentCell;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder DisplayResult;
        protected global::System.Web.UI.HtmlControls.HtmlImage UMSLogo;
        protected global::System.Web.UI.WebControls.Label FooterTextLbl;
        protected global::Telerik.Web.UI.RadCodeBlock rcbScripts;
    }
}
