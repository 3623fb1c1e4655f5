namespace FenvoRo
{

    public partial class WebsiteSettings
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlSelectVariable;

        protected global::System.Web.UI.WebControls.Button btnShowSettings;

        protected global::System.Web.UI.WebControls.Label lblSelectedWebsite;

        protected global::System.Web.UI.WebControls.Label lblWebsiteSettings;
    }
}
