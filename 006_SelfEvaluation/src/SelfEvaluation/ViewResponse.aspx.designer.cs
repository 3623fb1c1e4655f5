namespace SelfEvaluation
{
    public partial class ViewResponse
    {
        protected global::System.Web.UI.WebControls.HiddenField hfResponseId;
        protected global::System.Web.UI.WebControls.HiddenField hfResponse;
        protected global::System.Web.UI.WebControls.HiddenField hfUser;
        protected global::System.Web.UI.WebControls.HyperLink hlCreatePdf;
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.Literal ltrPageTitle;
        protected global::System.Web.UI.WebControls.Label lblUsername;
        protected global::System.Web.UI.WebControls.Label lblDepartment;
        protected global::System.Web.UI.WebControls.Label lblDisplayName;
        protected global::System.Web.UI.WebControls.Label lblDivision;
        protected global::System.Web.UI.WebControls.Label lblHospitalTitle;
        protected global::System.Web.UI.WebControls.Label lblEmployeeNumber;
        protected global::System.Web.UI.WebControls.Button btnSaveTop;
        protected global::System.Web.UI.WebControls.Button btnMovePreviousTop;
        protected global::System.Web.UI.WebControls.DropDownList ddlMovePreviousTop;
        protected global::System.Web.UI.WebControls.Button btnMoveNextTop;
        protected global::System.Web.UI.WebControls.Button btnMoveNextActionTop;
        protected global::System.Web.UI.WebControls.DropDownList ddlMoveNextTop;
        protected global::System.Web.UI.WebControls.Button btnReopenTop;
        protected global::System.Web.UI.WebControls.PlaceHolder phFormObjects;
        protected global::System.Web.UI.WebControls.PlaceHolder phCurriculumVitaeSection;
        protected global::System.Web.UI.WebControls.PlaceHolder phNoCurriculumVitaeTop;
        protected global::System.Web.UI.WebControls.PlaceHolder phNoCurriculumVitaeNoManage;
        protected global::System.Web.UI.WebControls.HyperLink hlCurriculumVitae;
        protected global::System.Web.UI.WebControls.FileUpload fuCurriculumVitae;
        protected global::SelfEvaluation.Controls.PastEvaluations pastEvaluations;
        protected global::SelfEvaluation.Controls.Comments upwardComments;
        protected global::System.Web.UI.WebControls.PlaceHolder phAssessments;
        protected global::System.Web.UI.WebControls.Button btnSaveBottom;
        protected global::System.Web.UI.WebControls.Button btnMovePreviousBottom;
        protected global::System.Web.UI.WebControls.DropDownList ddlMovePreviousBottom;
        protected global::System.Web.UI.WebControls.Button btnMoveNextBottom;
        protected global::System.Web.UI.WebControls.Button btnMoveNextActionBottom;
        protected global::System.Web.UI.WebControls.DropDownList ddlMoveNextBottom;
        protected global::System.Web.UI.WebControls.Button btnReopenBottom;
        protected global::Telerik.Web.UI.RadScriptManager rsmScripts;
        protected global::Telerik.Web.UI.RadWindow rwMoveNext;
    }
}
