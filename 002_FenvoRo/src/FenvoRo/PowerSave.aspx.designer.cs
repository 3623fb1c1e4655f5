namespace FenvoRo
{
    public partial class PowerSave
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label welcome_text;
        protected global::Telerik.Web.UI.RadScriptManager rsm1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AbsenceLessonOverview;
        protected global::System.Web.UI.WebControls.Label SavedAmount;
        protected global::System.Web.UI.WebControls.Label SavedkWh;
        protected global::System.Web.UI.WebControls.Label SavedCO2;
        protected global::System.Web.UI.WebControls.Label GraphHeader;
        protected global::Telerik.Web.UI.RadHtmlChart PowerSaveGraph;
        protected global::System.Web.UI.WebControls.TextBox txtDrillDownCategory;
        protected global::System.Web.UI.WebControls.Button btnDrillDown;
    }
}
