namespace FenvoRo
{
    public partial class SMSLog
    {
        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected global::System.Web.UI.WebControls.TextBox Search;

        protected global::System.Web.UI.WebControls.DropDownList SearchOption;

        protected global::System.Web.UI.WebControls.TextBox SearchCriteria;

        protected global::System.Web.UI.WebControls.Button SearchButton;

        protected global::System.Web.UI.WebControls.Label SMSCountHeader;

        protected global::System.Web.UI.WebControls.Label SMSTotalCount_text;

        protected global::System.Web.UI.WebControls.Label SMSErrorCount_text;

        protected global::System.Web.UI.WebControls.Label SMSErrorCountLastest_text;

        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;

        protected global::System.Web.UI.WebControls.Label SMSLogHeader;

        protected global::System.Web.UI.WebControls.GridView SMSLogGridView;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoResults;
    }
}
