namespace FenvoRo
{
    public partial class AbsenceAverage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lblShownPeriod;

        protected global::System.Web.UI.WebControls.Label lblStatus;

        protected global::System.Web.UI.WebControls.HyperLink lblSeeMore;

        protected global::System.Web.UI.WebControls.Label lblLastUpdated;
    }
}
