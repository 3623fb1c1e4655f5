namespace SelfEvaluation.Controls
{
  public partial class Comments
  {
    protected global::System.Web.UI.WebControls.CustomValidator cvComments;
    protected global::System.Web.UI.WebControls.Panel pnlComments;
    protected global::System.Web.UI.WebControls.HiddenField hfResponseId;
    protected global::Telerik.Web.UI.RadGrid rgComments;
    protected global::System.Web.UI.WebControls.Repeater rptComments;
    protected global::System.Web.UI.WebControls.Panel pnlCommentInput;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow commentInput;
    protected global::System.Web.UI.WebControls.TextBox tbCommentText;
    protected global::System.Web.UI.WebControls.Panel pnlCharacterCount;
    protected global::System.Web.UI.WebControls.HiddenField hfCommentId;
    protected global::System.Web.UI.WebControls.CheckBox cbVisibleToFacultyMember;
    protected global::System.Web.UI.WebControls.Button btnSaveComment;
    protected global::System.Web.UI.WebControls.Button btnSubmitComment;
  }
}
