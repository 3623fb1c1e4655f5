namespace FenvoRo
{
    public partial class AppSearchGroups
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;

        protected global::System.Web.UI.WebControls.Label SearchHeaderLbl;

        protected global::System.Web.UI.WebControls.TextBox SearchField;

        protected global::System.Web.UI.WebControls.Button SearchUserButton;

        protected global::System.Web.UI.WebControls.Button SearchActivityButton;

        protected global::System.Web.UI.WebControls.Label SearchResultHedaerLbl;

        protected global::System.Web.UI.WebControls.ListBox SearchResult;

        protected global::System.Web.UI.WebControls.GridView ResultGridView;

        protected global::System.Web.UI.WebControls.Label AddResultLbl;

        protected global::System.Web.UI.WebControls.Button AddButton;
    }
}
