namespace FenvoRo
{
    public partial class SmsFromCsv
    {
        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected global::System.Web.UI.WebControls.HyperLink CsvFile;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SettingsDiv;

        protected global::System.Web.UI.WebControls.Label lblWebsiteSettingsHeadline;

        protected global::System.Web.UI.WebControls.Label lblCsvHelpline;

        protected global::System.Web.UI.WebControls.Label SendSMSStatus;

        protected global::System.Web.UI.WebControls.Label ConfirmText;

        protected global::System.Web.UI.WebControls.FileUpload csvFileUpload;

        protected global::System.Web.UI.WebControls.Button btnUpload;

        protected global::System.Web.UI.WebControls.Button BtnSendSms;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator fileValidator;

        protected global::System.Web.UI.WebControls.GridView GridViewCsv;
    }
}
