namespace SelfEvaluation.Admin.Reports
{
    public partial class Home
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;
        protected global::System.Web.UI.WebControls.PlaceHolder phEvaluationCount;
        protected global::System.Web.UI.WebControls.HyperLink hlEvaluationCount;
        protected global::System.Web.UI.WebControls.PlaceHolder phWorkflowProgress;
        protected global::System.Web.UI.WebControls.HyperLink hlWorkflowProgress;
        protected global::System.Web.UI.WebControls.PlaceHolder phCustomReport;
        protected global::System.Web.UI.WebControls.HyperLink hlCustomReport;
        protected global::System.Web.UI.WebControls.PlaceHolder phQuantifiableQuestions;
        protected global::System.Web.UI.WebControls.HyperLink hlQuantifiableQuestions;
        protected global::System.Web.UI.WebControls.PlaceHolder phDataExport;
        protected global::System.Web.UI.WebControls.HyperLink hlDataExport;
    }
}
