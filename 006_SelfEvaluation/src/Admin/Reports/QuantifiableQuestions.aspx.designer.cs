namespace SelfEvaluation.Admin.Reports
{
    public partial class QuantifiableQuestions
    {
        protected global::System.Web.UI.WebControls.HyperLink hlReturnLink;

        protected global::System.Web.UI.WebControls.LinkButton lbExport;

        protected global::System.Web.UI.WebControls.Table tblAnswerData;
    }
}
