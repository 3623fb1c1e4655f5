namespace FenvoRo
{
    public partial class AppleSchoolManager
    {
        protected global::System.Web.UI.WebControls.Label lblModuleHeader;

        protected global::System.Web.UI.WebControls.Label lblWelcomeText;

        protected global::Telerik.Web.UI.RadScriptManager ScriptManager1;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.WebControls.Label lblMyActivities;

        protected global::System.Web.UI.HtmlControls.HtmlSelect dpActivities;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnAdd;

        protected global::System.Web.UI.WebControls.Literal lblAddActivity;

        protected global::System.Web.UI.WebControls.Literal lblTblActivity;

        protected global::System.Web.UI.WebControls.Literal lblTblActivityDescription;

        protected global::System.Web.UI.WebControls.Literal lblLoading;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnDeleteConfirmationMsg;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnSuccessMsg;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnAlreadyAddedMsg;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnDeleteMsg;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnRemoveActivityTitle;
    }
}
