namespace FenvoRo
{
    public partial class InternetBlock
    {
        protected global::System.Web.UI.WebControls.Label module_header;

        protected global::System.Web.UI.WebControls.Label module_text;

        protected SearchControls searchcontrol;

        protected SearchResultControl SearchResultCtl;
    }
}
