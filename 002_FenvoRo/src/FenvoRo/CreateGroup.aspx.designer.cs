namespace FenvoRo
{
    public partial class CreateGroup
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label module_text;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Label PathOnDiskLabel;
        protected global::System.Web.UI.WebControls.Label DiskPathLabel;
        protected global::System.Web.UI.WebControls.Table Table2;
        protected global::System.Web.UI.WebControls.TableRow TableRow1;
        protected global::System.Web.UI.WebControls.TableCell TableCell1;
        protected global::System.Web.UI.WebControls.Label GCHeadTopLabel;
        protected global::System.Web.UI.WebControls.Label GroupNamePrefixLabelHeader;
        protected global::System.Web.UI.WebControls.Label GroupNamePrefixLabel;
        protected global::System.Web.UI.WebControls.Label GroupNameLabel;
        protected global::System.Web.UI.WebControls.TextBox GroupName;
        protected global::System.Web.UI.WebControls.TableCell TableCell2;
        protected global::System.Web.UI.WebControls.TableRow TableRow2;
        protected global::System.Web.UI.WebControls.TableCell TableCell3;
        protected global::System.Web.UI.WebControls.ListBox UserNames;
        protected global::System.Web.UI.WebControls.Button Accept;
        protected global::System.Web.UI.WebControls.Button Cancel;
        protected global::System.Web.UI.WebControls.TableCell TableCell4;
        protected global::System.Web.UI.WebControls.Label EnterUsernameLabel;
        protected global::System.Web.UI.WebControls.TextBox UserName;
        protected global::System.Web.UI.WebControls.Button AddUserName;
        protected global::System.Web.UI.WebControls.Button RemoveUserName;
        protected global::System.Web.UI.WebControls.TableCell TableCell5;
        protected global::System.Web.UI.WebControls.Label GroupFolderTypeLabel;
        protected global::System.Web.UI.WebControls.RadioButtonList GroupFolderType;
        protected global::System.Web.UI.WebControls.ListBox WindowsShare;
    }
}
