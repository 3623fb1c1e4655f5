namespace FenvoRo {
public partial class ControlStudentsProgress {
    protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ContentHolder;
    protected global::System.Web.UI.WebControls.ImageButton CloseButton;
    protected global::System.Web.UI.WebControls.Label lblShowProgressHeader;
    protected global::System.Web.UI.WebControls.Label lblShowProgressHelpline;
    protected global::System.Web.UI.WebControls.Label lblcprUsername;
    protected global::System.Web.UI.WebControls.TextBox txtUsername;
    protected global::System.Web.UI.WebControls.Button btnShowProgress;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
    protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
    protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
    protected global::System.Web.UI.WebControls.Label ConfirmText;
    protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
    protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
    protected global::System.Web.UI.WebControls.CheckBox CloseConfirm;
    protected global::System.Web.UI.WebControls.Button CloseWindow;
}
}
