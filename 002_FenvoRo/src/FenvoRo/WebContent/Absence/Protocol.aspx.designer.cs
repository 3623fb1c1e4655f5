namespace FenvoRo
{
    public partial class Protocol
    {
        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected SearchControls searchcontrol;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel radAjaxLoadingPanel;

        protected global::System.Web.UI.WebControls.Label lblProgressWaiting;

        protected global::Telerik.Web.UI.RadAjaxPanel radAjaxPanel;

        protected SearchResultControl SearchResultCtl;

        protected global::Telerik.Web.UI.RadScriptBlock radScriptBlock;
    }
}
