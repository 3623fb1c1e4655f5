namespace SelfEvaluation.Controls
{
  public partial class AssessmentsPanel
  {
    protected global::System.Web.UI.WebControls.Panel pnlYourAssessment;
    protected global::System.Web.UI.WebControls.PlaceHolder phYourAssessment;
    protected global::System.Web.UI.WebControls.Panel pnlAssessmentsFromOthers;
    protected global::System.Web.UI.WebControls.PlaceHolder phAssessmentsFromOthers;
    protected global::System.Web.UI.WebControls.Panel pnlAllAssessments;
    protected global::System.Web.UI.WebControls.PlaceHolder phAllAssessments;
  }
}
