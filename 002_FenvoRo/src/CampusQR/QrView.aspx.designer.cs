namespace FenvoRo
{
    public partial class QrView
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Telerik.Web.UI.RadScriptManager radScriptManager;

        protected global::Telerik.Web.UI.RadAjaxManager radAjaxManager;

        protected global::System.Web.UI.Timer timerRefresh;

        protected global::Telerik.Web.UI.RadAjaxPanel radAjaxPanel;

        protected global::Telerik.Web.UI.RadBarcode RadQRCode;

        protected global::System.Web.UI.WebControls.Label lblManualCode;

        protected global::System.Web.UI.WebControls.Label lblLastUpdated;

        protected global::System.Web.UI.WebControls.Label lblEncodedText;
    }
}
