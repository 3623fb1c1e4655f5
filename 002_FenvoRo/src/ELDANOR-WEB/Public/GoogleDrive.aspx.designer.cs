namespace FenvoRo
{
    public partial class GoogleDrive
    {
        protected global::System.Web.UI.WebControls.Label lblModuleHeader;
        protected global::System.Web.UI.WebControls.Label lblWelcomeText;
        protected global::Telerik.Web.UI.RadScriptManager ScriptManager1;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected global::System.Web.UI.WebControls.Image imgLoading;
        protected global::Telerik.Web.UI.RadListView GridListView;
    }
}
