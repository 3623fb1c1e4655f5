namespace FenvoRo
{
    public partial class Print
    {
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;

        protected global::System.Web.UI.WebControls.Label HeaderLbl;

        protected global::System.Web.UI.WebControls.Label HelpLbl;

        protected global::System.Web.UI.WebControls.DropDownList MergeLetter;

        protected global::System.Web.UI.WebControls.Image PrintPreviewbox;

        protected global::System.Web.UI.WebControls.Label lblSortView;

        protected global::System.Web.UI.WebControls.DropDownList ddlSortView;

        protected global::System.Web.UI.WebControls.CheckBox IncludeFuture;

        protected global::System.Web.UI.WebControls.CheckBox cbEnableCustomSubject;

        protected global::System.Web.UI.WebControls.Label lblCustomSubject;

        protected global::System.Web.UI.WebControls.TextBox txbCustomSubject;

        protected global::System.Web.UI.WebControls.GridView ResultGridView;

        protected global::System.Web.UI.WebControls.Button PrintButton;

        protected global::System.Web.UI.WebControls.Button PreviewButton;

        protected global::System.Web.UI.WebControls.Button CSVButton;

        protected global::System.Web.UI.WebControls.Label lblSendToSelf;

        protected global::System.Web.UI.WebControls.Button MailButton;

        protected global::System.Web.UI.WebControls.Label lblSendToUsers;

        protected global::System.Web.UI.WebControls.Button MailUsersButton;

        protected global::System.Web.UI.WebControls.Button btnMailToUsersPrivateMail;

        protected global::System.Web.UI.WebControls.Button btnSendToDigitalPost;

        protected global::System.Web.UI.WebControls.Panel WaitPopup;

        protected global::System.Web.UI.WebControls.Label WaitTextLbl;

        protected global::AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;

        protected global::System.Web.UI.WebControls.Label lblNotSentHeader;

        protected global::System.Web.UI.WebControls.Label lblNotSentContent;

        protected global::AjaxControlToolkit.ModalPopupExtender ShowNotSentPopup;
    }
}
