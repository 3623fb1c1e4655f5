namespace SelfEvaluation.Admin.Evaluations
{
    public partial class List
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.Panel pnlFlash;
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::Telerik.Web.UI.RadGrid rgEvaluations;
        protected global::System.Web.UI.WebControls.HiddenField hfEvaluationId;
        protected global::System.Web.UI.WebControls.HiddenField hfDepartmentId;
        protected global::System.Web.UI.WebControls.HiddenField hfYear;
        protected global::System.Web.UI.WebControls.HiddenField hfReviewType;
        protected global::System.Web.UI.WebControls.Button btnCopyEvaluation;
        protected global::System.Web.UI.WebControls.Button btnDeleteEvaluation;
        protected global::System.Web.UI.WebControls.DropDownList ddlDepartmentForCopy;
        protected global::System.Web.UI.WebControls.DropDownList ddlYearForCopy;
        protected global::System.Web.UI.WebControls.DropDownList ddlReviewTypeForCopy;
    }
}
