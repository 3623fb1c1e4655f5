/*
 * Master page for the control panel pages that rebuilds the navigation menu on every request from
 * the logged-on user's session. PopulateControlMenu collects _MenuItemType entries in display
 * order and binds them to menuRepeater. Login is always present, Single Sign On appears only when
 * the user's website has the SSO licence, and three more entries appear only for global
 * administrators. Menu_ItemDataBound then binds each item's MenuChildren to that item's nested
 * secondNav repeater.
 */
namespace FenvoRo
{
    public class Controlpanel1 : System.Web.UI.MasterPage
    {
        protected System.Web.UI.WebControls.ContentPlaceHolder head;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager RADScriptMan;
        protected Telerik.Web.UI.RadAjaxManager RadAjaxManager;
        protected Telerik.Web.UI.RadAjaxPanel RadAjaxPanel1;
        protected System.Web.UI.WebControls.Repeater menuRepeater;
        protected System.Web.UI.WebControls.ContentPlaceHolder mainContent;
        protected System.Web.UI.WebControls.ContentPlaceHolder CustomJavaScript;

        public Controlpanel1()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // This runs on every request, postbacks included, so the menu reflects the current
            // session and website settings.
            PopulateControlMenu();
        }

        /// <summary>
        /// Runs for each repeater item. The cast to _MenuItemType holds because PopulateControlMenu
        /// binds menuRepeater only to a list of that type.
        /// </summary>
        protected void Menu_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            //onitemdatabound is hit both for the header and for the items, so we need to check for a null DataItem

            if (e.Item.DataItem != null)
            {
                //finding the nested repeater control
                System.Web.UI.WebControls.Repeater oSecondNav = (System.Web.UI.WebControls.Repeater)e.Item.FindControl("secondNav");

                //next bind the subitems to this control
                oSecondNav.DataSource = ((_MenuItemType)e.Item.DataItem).MenuChildren;
                oSecondNav.DataBind();
            }
        }

        /// <summary>
        /// Session["UserVariables"] must be set before this master loads, because its GlobalAdmin
        /// flag and WebSiteID are read directly. WebSiteID selects the entry in
        /// Global_asax.WebSiteSettings. The order of the Add calls is the order shown.
        /// </summary>
        private void PopulateControlMenu()
        {
            // logged on user session variable
            ELDANOR.Data.Models.UserVariables UserVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // Menu items
            System.Collections.Generic.List<_MenuItemType> oMenuItem = new System.Collections.Generic.List<_MenuItemType>();

            // ControlPanel Managers Loggin
            _MenuItemType oMenuItemSub1 = new _MenuItemType();
            oMenuItemSub1.Text = "Login";
            oMenuItemSub1.Url = "/ControlPanel/LoginOptions/default.aspx";
            oMenuItem.Add(oMenuItemSub1);

            // Single Sign on (SSO) combo scanner
            if (Global_asax.WebSiteSettings[UserVariables.WebSiteID].ssoLicense)
            {
                // For example, a non-admin on a site with the SSO licence sees Login and Single
                // Sign On. A global admin on a site without it sees Login followed by the three
                // admin entries.
                _MenuItemType oMenuItemSub5 = new _MenuItemType();
                oMenuItemSub5.Text = "Single Sign On";
                oMenuItemSub5.Url = "/ControlPanel/SsoSetup/default.aspx";
                oMenuItem.Add(oMenuItemSub5);
            }

            // Global admin only
            if (UserVariables.GlobalAdmin)
            {
                // Webservice test for images
                _MenuItemType oMenuItemSub3 = new _MenuItemType();
                oMenuItemSub3.Text = "Test studiebilleder";
                oMenuItemSub3.Url = "/ControlPanel/ImageWebserviceTester.aspx";
                oMenuItem.Add(oMenuItemSub3);

                // See website settings for all sites
                _MenuItemType oMenuItemSub4 = new _MenuItemType();
                oMenuItemSub4.Text = "Se website indstillingere";
                oMenuItemSub4.Url = "/ControlPanel/WebsiteSettings.aspx";
                oMenuItem.Add(oMenuItemSub4);

                // Select languages 
                _MenuItemType oMenuItemSub8 = new _MenuItemType();
                oMenuItemSub8.Text = "Sprog";
                oMenuItemSub8.Url = "/ControlPanel/LanguageSelector/default.aspx";
                oMenuItem.Add(oMenuItemSub8);
            }

            // databind
            menuRepeater.DataSource = oMenuItem;
            menuRepeater.DataBind();
        }
    }
}
