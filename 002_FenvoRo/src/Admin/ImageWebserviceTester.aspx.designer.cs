namespace FenvoRo {
public partial class ImageWebserviceTester {
    protected global::System.Web.UI.WebControls.TextBox txtUserName;
    protected global::System.Web.UI.WebControls.Button btnGeneratePictureURL;
    protected global::System.Web.UI.WebControls.Label lblPanelHeading;
    protected global::System.Web.UI.WebControls.Label lblPanelBody;
}
}
