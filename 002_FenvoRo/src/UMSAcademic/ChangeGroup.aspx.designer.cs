namespace FenvoRo
{
    public partial class ChangeGroup
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label module_text;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Table Table1;
        protected global::System.Web.UI.WebControls.Label GroupNameLabel;
        protected global::System.Web.UI.WebControls.TextBox GroupName;
        protected global::System.Web.UI.WebControls.ListBox UserNames;
        protected global::System.Web.UI.WebControls.Button Accept;
        protected global::System.Web.UI.WebControls.Button Cancel;
        protected global::System.Web.UI.WebControls.Label UserNameLabel;
        protected global::System.Web.UI.WebControls.TextBox UserName;
        protected global::System.Web.UI.WebControls.Button AddUserName;
        protected global::System.Web.UI.WebControls.Button RemoveUserName;
    }
}
