namespace FenvoRo
{
    public partial class Sick_Employee
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label SickRegisterHeaderLbl;
        protected global::System.Web.UI.WebControls.Label SickHelpLbl;
        protected global::System.Web.UI.WebControls.Label ChildSickLbl;
        protected global::System.Web.UI.WebControls.CheckBox ChildSickchk;
        protected global::System.Web.UI.WebControls.Label DateLbl;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanel;
        protected global::Telerik.Web.UI.RadDatePicker RadDateStartDate;
        protected global::System.Web.UI.WebControls.Label ToFromLabel;
        protected global::Telerik.Web.UI.RadDatePicker enddate;
        protected global::System.Web.UI.WebControls.Label lblExpectedReturnDate;
        protected global::Telerik.Web.UI.RadDatePicker RadDateExpectedReturnDate;
        protected global::System.Web.UI.WebControls.Label MessageLbl;
        protected global::System.Web.UI.WebControls.TextBox MessageText;
        protected global::System.Web.UI.WebControls.GridView ResultGridView;
        protected global::System.Web.UI.WebControls.Button SickRegistrationCancelButton;
        protected global::System.Web.UI.WebControls.Button SickRegistrationDeleteButton;
        protected global::System.Web.UI.WebControls.Button SickRegistrationButton;
        protected global::System.Web.UI.WebControls.Button WellRegistrationButton;
        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;
        protected global::System.Web.UI.WebControls.Panel WaitPopup;
        protected global::System.Web.UI.WebControls.Label WaitTextLbl;
        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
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
