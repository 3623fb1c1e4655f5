namespace FenvoRo
{
    public partial class Grades
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label welcome_text;
        protected global::System.Web.UI.WebControls.Label GradeInfoHeader;
        protected global::System.Web.UI.WebControls.Label GradeCountHeader;
        protected global::System.Web.UI.WebControls.Label GradeCountLbl;
        protected global::System.Web.UI.WebControls.Label LastGradeHeader;
        protected global::System.Web.UI.WebControls.Label LastGradeLbl;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.Label ListHeader;
        protected global::System.Web.UI.WebControls.Image PrintButton;
        protected global::AjaxControlToolkit.Accordion GradePaneHolder;
        protected global::System.Web.UI.WebControls.Label DueDateLabel;
        protected global::System.Web.UI.WebControls.Label ExamTypeLabel;
        protected global::System.Web.UI.WebControls.Label GradeDescriptionLabel;
        protected global::System.Web.UI.WebControls.Label GradesTypeLabel;
        protected global::System.Web.UI.WebControls.Label GradeLabel;
        protected global::System.Web.UI.WebControls.Label CommentLabel;
        protected global::System.Web.UI.WebControls.Label ECTSLabel;
        protected global::System.Web.UI.WebControls.Repeater repGrades;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoGradesFoundDiv;
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
    }
}
