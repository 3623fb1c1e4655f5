namespace FenvoRo
{
    public partial class GuestUserPage
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label module_text;
        protected global::FenvoRo.SearchControls searchcontrol;
        protected global::FenvoRo.SearchResultControl SearchResultCtl;
    }
}
