namespace SelfEvaluation.Admin.Users
{
    public partial class Import
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.Literal ltrPageTitle;
        protected global::System.Web.UI.WebControls.ValidationSummary vsErrors;
        protected global::System.Web.UI.WebControls.Panel pnlInputForm;
        protected global::System.Web.UI.WebControls.FileUpload fuUserFile;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvUserFile;
        protected global::System.Web.UI.WebControls.Button btnImportUsers;
        protected global::System.Web.UI.WebControls.Panel pnlResults;
    }
}
