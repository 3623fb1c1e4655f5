namespace FenvoRo
{
    public partial class SelfieImageApproval
    {
        protected global::System.Web.UI.WebControls.Label lblModuleHeader;
        protected global::System.Web.UI.WebControls.Label lblWelcomeText;
        protected global::FenvoRo.SearchControls searchcontrol;
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected global::System.Web.UI.WebControls.Image imgLoading;
        protected global::Telerik.Web.UI.RadLightBox NewPictures;
        protected global::System.Web.UI.WebControls.Button NoneSelectedButton;
        protected global::System.Web.UI.WebControls.Panel NoneSelectedPopup;
        protected global::System.Web.UI.WebControls.Label NoneSelectedHeaderLbl;
        protected global::System.Web.UI.WebControls.Label NoneSelectedTextLbl;
        protected global::System.Web.UI.WebControls.Button NoneConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender NoneSelectedDialog;
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::Telerik.Web.UI.RadListView GridListView;
        protected global::System.Web.UI.WebControls.LinkButton linkShowRejected;
        protected global::System.Web.UI.WebControls.LinkButton linkShow;
        protected global::System.Web.UI.WebControls.LinkButton DeleteImageButton;
        protected global::Telerik.Web.UI.RadWindow RadRejectImage;
        protected global::System.Web.UI.WebControls.Label lblCreateRecipientsHeadline;
        protected global::System.Web.UI.WebControls.Label lblCreateRecipientsHelpline;
        protected global::System.Web.UI.WebControls.TextBox txtRejectMessage;
        protected global::System.Web.UI.WebControls.Button btnRejectImage;
        protected global::System.Web.UI.WebControls.Button btnRejectCancel;
        protected global::System.Web.UI.WebControls.TextBox txtRejectUsername;
        protected global::System.Web.UI.WebControls.TextBox txtRejectFileext;
        protected global::Telerik.Web.UI.RadWindow RadRemoveImageFromStudent;
        protected global::System.Web.UI.UpdatePanel updPnl;
        protected global::System.Web.UI.WebControls.Label lblRemoveImageFromStudentHeadline;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow searchbox;
        protected global::System.Web.UI.WebControls.Label lblChooseType;
        protected global::System.Web.UI.WebControls.TextBox txtUsername;
        protected global::System.Web.UI.WebControls.Button btnSearchUser;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow errorresult;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow searchboxresult;
        protected global::System.Web.UI.WebControls.Label lblResultSearchuser;
        protected global::System.Web.UI.WebControls.Label lblSearchedUser;
        protected global::System.Web.UI.WebControls.Image imgRemoveImageFromStudentImage;
        protected global::System.Web.UI.WebControls.Button btnRemoveImageFromStudent;
        protected global::System.Web.UI.WebControls.Button btnRemoveImageFromStudentCancel;
    }
}
