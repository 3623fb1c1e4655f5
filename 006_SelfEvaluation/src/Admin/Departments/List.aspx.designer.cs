namespace SelfEvaluation.Admin.Departments
{
    public partial class List
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.Repeater rptDepartments;
        protected global::System.Web.UI.WebControls.HiddenField hfDepartmentId;
        protected global::System.Web.UI.WebControls.TextBox tbDepartmentName;
        protected global::System.Web.UI.WebControls.Button btnSaveDepartment;
        protected global::System.Web.UI.WebControls.Button btnDeleteDepartment;
        protected global::System.Web.UI.WebControls.HiddenField hfDivisionId;
        protected global::System.Web.UI.WebControls.TextBox tbDivisionName;
        protected global::System.Web.UI.WebControls.Button btnSaveDivision;
        protected global::System.Web.UI.WebControls.Button btnDeleteDivision;
        protected global::System.Web.UI.WebControls.HiddenField hfSubdivisionId;
        protected global::System.Web.UI.WebControls.TextBox tbSubdivisionName;
        protected global::System.Web.UI.WebControls.Button btnSaveSubdivision;
        protected global::System.Web.UI.WebControls.Button btnDeleteSubdivision;
    }
}
