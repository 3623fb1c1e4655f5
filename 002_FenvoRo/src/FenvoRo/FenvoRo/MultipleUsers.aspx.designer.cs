namespace FenvoRo
{
    public partial class MultipleUsers
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label HeaderLbl;
        protected global::System.Web.UI.WebControls.Label HelpLbl;
        protected global::System.Web.UI.WebControls.Label MaxDaysLabel;
        protected global::System.Web.UI.WebControls.Label SelectTemplateLbl;
        protected global::System.Web.UI.WebControls.DropDownList TemplatesDropDownList;
        protected global::System.Web.UI.WebControls.Label ExistingGroupsLabel;
        protected global::System.Web.UI.WebControls.DropDownList GroupsDropDownList;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow newRow;
        protected global::System.Web.UI.WebControls.Label grpNameheaderLbl;
        protected global::System.Web.UI.WebControls.Label grpNameheaderLblEdit;
        protected global::System.Web.UI.WebControls.Label GroupNamePrefixSetLabel;
        protected global::System.Web.UI.WebControls.TextBox GroupNameTextBox;
        protected global::System.Web.UI.WebControls.Label UserNamePrefixLabel;
        protected global::System.Web.UI.WebControls.Label NumberOfUsersLabel;
        protected global::System.Web.UI.WebControls.TextBox NumberOfUsers;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ExtraUsersRow;
        protected global::System.Web.UI.WebControls.Label AddNumberOfUsers;
        protected global::System.Web.UI.WebControls.TextBox NumberOfExtraUsers;
        protected global::System.Web.UI.WebControls.Label DateRange;
        protected global::System.Web.UI.WebControls.TextBox StartDate;
        protected global::System.Web.UI.WebControls.Image StartDateImageButton;
        protected global::System.Web.UI.WebControls.TextBox EndDate;
        protected global::System.Web.UI.WebControls.Image EndDateImageButton;
        protected global::System.Web.UI.WebControls.ListBox CreatedUsersInDB;
        protected global::System.Web.UI.WebControls.Button CreateButton;
        protected global::System.Web.UI.WebControls.Button ModifyButton;
        protected global::System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected global::System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected global::System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected global::System.Web.UI.WebControls.Label ConfirmText;
        protected global::System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected global::System.Web.UI.WebControls.Button ShowWaitPopup;
        protected global::System.Web.UI.WebControls.Panel WaitPopup;
        protected global::System.Web.UI.WebControls.Label WaitTextLbl;
        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
    }
}
