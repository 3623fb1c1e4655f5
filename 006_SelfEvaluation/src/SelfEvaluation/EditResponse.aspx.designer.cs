namespace SelfEvaluation
{
  public partial class EditResponse
  {
    protected global::Telerik.Web.UI.RadScriptManager rsmScripts;
    protected global::System.Web.UI.WebControls.PlaceHolder phErrors;
    protected global::System.Web.UI.WebControls.PlaceHolder phErrorText;
    protected global::System.Web.UI.WebControls.PlaceHolder phControls;
    protected global::System.Web.UI.WebControls.HiddenField hfResponseId;
    protected global::System.Web.UI.WebControls.HiddenField hfResponse;
    protected global::System.Web.UI.WebControls.HiddenField hfUser;
    protected global::System.Web.UI.WebControls.Literal ltrPageTitle;
    protected global::System.Web.UI.WebControls.Button btnSaveTop;
    protected global::System.Web.UI.WebControls.Button btnSubmitTop;
    protected global::System.Web.UI.WebControls.PlaceHolder phNoCurriculumVitaeTop;
    protected global::System.Web.UI.WebControls.HyperLink hlCurriculumVitae;
    protected global::System.Web.UI.WebControls.FileUpload fuCurriculumVitae;
    protected global::System.Web.UI.WebControls.PlaceHolder phFormObjects;
    protected global::SelfEvaluation.Controls.Comments downwardComments;
    protected global::System.Web.UI.WebControls.Button btnSaveBottom;
    protected global::System.Web.UI.WebControls.Button btnSubmitBottom;
    protected global::System.Web.UI.WebControls.Button btnSaveOnly;
    protected global::System.Web.UI.WebControls.Button btnSaveAction;
    protected global::System.Web.UI.WebControls.Button btnSubmitAction;
    protected global::Telerik.Web.UI.RadWindow rwAutoPopulate;
    protected global::System.Web.UI.WebControls.Button btnUseLastYear;
    protected global::System.Web.UI.WebControls.Button btnUsePrimary;
    protected global::System.Web.UI.WebControls.Button btnSkipAutoPopulate;
    protected global::System.Web.UI.WebControls.Button btnUseLastYearAction;
    protected global::System.Web.UI.WebControls.Button btnUsePrimaryAction;
    protected global::Telerik.Web.UI.RadWindow rwMoveNext;
    protected global::Telerik.Web.UI.RadWindow rwError;
    protected global::Telerik.Web.UI.RadWindow rwAutoSave;
  }
}
