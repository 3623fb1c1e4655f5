namespace SelfEvaluation.Admin.Reminders
{
    public partial class Reminders
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.Panel pnlFlash;
        protected global::System.Web.UI.WebControls.Panel pnlSetup;
        protected global::System.Web.UI.WebControls.DropDownList ddlDepartment;
        protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
        protected global::System.Web.UI.WebControls.DropDownList ddlSubdivision;
        protected global::System.Web.UI.WebControls.CheckBox cbSubmitters;
        protected global::System.Web.UI.WebControls.Panel pnlSubmittersTemplate;
        protected global::System.Web.UI.WebControls.TextBox tbSubmittersTemplate;
        protected global::System.Web.UI.WebControls.CheckBox cbReviewers;
        protected global::System.Web.UI.WebControls.Panel pnlReviewersTemplate;
        protected global::System.Web.UI.WebControls.TextBox tbReviewersTemplate;
        protected global::System.Web.UI.WebControls.Button btnSendReminders;
        protected global::System.Web.UI.WebControls.Panel pnlResult;
        protected global::System.Web.UI.WebControls.Panel pnlErrors;
        protected global::Telerik.Web.UI.RadScriptManager rsmScripts;
        protected global::Telerik.Web.UI.RadGrid rgErrors;
        protected global::System.Web.UI.WebControls.Button btnDone;
    }
}
