namespace SelfEvaluation.Evaluations
{
	public partial class Build
	{
		protected global::System.Web.UI.WebControls.HiddenField hfFormId;
		protected global::System.Web.UI.WebControls.HiddenField hfDivisionsJson;
		protected global::System.Web.UI.WebControls.HiddenField hfSelectedDivisionId;
		protected global::System.Web.UI.WebControls.HiddenField hfFormObjectsJson;
		protected global::System.Web.UI.WebControls.HiddenField hfDeletedFormObjectsJson;
		protected global::System.Web.UI.WebControls.HiddenField hfDeletedFormFieldsJson;
		protected global::System.Web.UI.WebControls.HiddenField hfLastFormScopeUniqueId;
		protected global::System.Web.UI.WebControls.Panel pnlFlash;
		protected global::System.Web.UI.WebControls.Panel pnlOptions;
		protected global::System.Web.UI.WebControls.DropDownList ddlDepartment;
		protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
		protected global::System.Web.UI.WebControls.DropDownList ddlYear;
		protected global::System.Web.UI.WebControls.DropDownList ddlReviewType;
		protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
		protected global::System.Web.UI.WebControls.Panel pnlFormObjects;
		protected global::System.Web.UI.WebControls.Button btnPreviewForm;
		protected global::System.Web.UI.WebControls.Button btnSaveForm;
		protected global::System.Web.UI.WebControls.PlaceHolder phPreviewLauncher;
	}
}
