namespace FenvoRo
{
    public partial class Admin_stat_new
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected global::FenvoRo.SearchControls searchcontrol;

        protected global::Telerik.Web.UI.RadAjaxManager radAjaxmanager;

        protected global::Telerik.Web.UI.RadAjaxPanel AllStatPanel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl department_container;

        protected global::System.Web.UI.WebControls.Label AllStat_Header;

        protected global::Telerik.Web.UI.RadHtmlChart SickChartDepartments;

        protected global::System.Web.UI.WebControls.Label School_stat_header;

        protected global::Telerik.Web.UI.RadHtmlChart SickChartSchool;

        protected global::Telerik.Web.UI.RadAjaxPanel EmployeePanel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div2;

        protected global::System.Web.UI.WebControls.Label EmployeeHeader;

        protected global::Telerik.Web.UI.RadHtmlChart SickChartEmployee;

        protected global::Telerik.Web.UI.RadAjaxPanel DepartmentPanel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected global::System.Web.UI.WebControls.Label SingleDepartmentHeader;

        protected global::Telerik.Web.UI.RadHtmlChart SickChartSingleDepartment;

        protected global::Telerik.Web.UI.RadWindow ErrorWindow;

        protected global::System.Web.UI.UpdatePanel ErrorUpdatePanel;

        protected global::System.Web.UI.WebControls.Panel ErrorPanel;

        protected global::System.Web.UI.WebControls.Label lblErrorHeadline;

        protected global::System.Web.UI.WebControls.Label lblErrorDescription;

        protected global::System.Web.UI.WebControls.ImageButton ibtnShowFullErrorDescription;

        protected global::System.Web.UI.WebControls.Label lblFullErrorDescription;

        protected global::System.Web.UI.WebControls.Button btnErrorOK;

        protected global::System.Web.UI.WebControls.Button btnHomeHelper;

        protected global::System.Web.UI.WebControls.Button btnSwitchSearchObject;

        protected global::System.Web.UI.HtmlControls.HtmlInputText SelectedType;

        protected global::System.Web.UI.HtmlControls.HtmlInputText SelectedLogin;

        protected global::System.Web.UI.HtmlControls.HtmlInputText SelectedDisplayname;

        protected global::Telerik.Web.UI.RadToolTipManager AutoToolTip;
    }
}
