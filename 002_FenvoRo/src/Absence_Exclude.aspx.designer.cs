namespace FenvoRo
{
    public partial class Absence_Exclude
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExcludeHeader;
        protected global::System.Web.UI.WebControls.Label ExcludeHeaderLbl;
        protected global::System.Web.UI.WebControls.Label ExcludeHelpLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow CourseArea;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow courseSearch;
        protected global::System.Web.UI.WebControls.Label CourseSelectLbl;
        protected global::System.Web.UI.WebControls.DropDownList SearchField;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow DateArea;
        protected global::System.Web.UI.WebControls.Label ExcludePeriodLbl;
        protected global::Telerik.Web.UI.RadDatePicker StartDate;
        protected global::Telerik.Web.UI.RadDatePicker EndDate;
        protected global::System.Web.UI.WebControls.CheckBox FullPeriod;
        protected global::System.Web.UI.WebControls.Label SettingsLbl;
        protected global::System.Web.UI.WebControls.CheckBox chkExcludeFromAbsence;
        protected global::System.Web.UI.WebControls.Label HistoryLbl;
        protected global::System.Web.UI.WebControls.TextBox HistoryText;
        protected global::System.Web.UI.WebControls.GridView ResultGridView;
        protected global::System.Web.UI.WebControls.Button MakeExceptionCancelButton;
        protected global::System.Web.UI.WebControls.Button MakeExceptionButton;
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
        protected global::Telerik.Web.UI.RadCodeBlock rcbScripts;
    }
}
