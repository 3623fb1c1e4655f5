namespace FenvoRo.Absence_Admin
{
    public partial class CardAdmin
    {
        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected SearchControls searchcontrol;

        protected SearchResultControl SearchResultCtl;
    }
}
