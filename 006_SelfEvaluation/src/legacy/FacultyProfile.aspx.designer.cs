namespace SelfEvaluation
{
    public partial class FacultyProfile
    {
        protected global::System.Web.UI.WebControls.HyperLink hlDelegateQueueLink;

        protected global::System.Web.UI.WebControls.Label lblUsername;

        protected global::System.Web.UI.WebControls.Label lblDepartment;

        protected global::System.Web.UI.WebControls.Label lblDisplayName;

        protected global::System.Web.UI.WebControls.Label lblPrimaryDivision;

        protected global::System.Web.UI.WebControls.Label lblTorrelioRank;

        protected global::System.Web.UI.WebControls.Label lblPrimarySubdivision;

        protected global::Telerik.Web.UI.RadScriptManager rsmScripts;

        protected global::Telerik.Web.UI.RadGrid rgQueue;
    }
}
