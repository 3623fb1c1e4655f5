namespace FenvoRo
{
    public partial class AbsenceInfoHover
    {
        protected global::System.Web.UI.HtmlControls.HtmlTable TableInfoHolder;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow absencePercent;

        protected global::System.Web.UI.WebControls.Label lblAbsencePercent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AbsenceTrendDiv;

        protected global::System.Web.UI.WebControls.Label LblPrecentHelpText;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow Registrations;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl registrationHolder;
    }
}
