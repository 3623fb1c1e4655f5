namespace FenvoRo
{
    public partial class SMSTemplates
    {
        protected global::System.Web.UI.WebControls.Label module_header;
        protected global::System.Web.UI.WebControls.Label module_text;
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Wrapper;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LeftSideDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LeftContentDiv;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanel1;
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.WebControls.Label lblSMSHeader;
        protected global::System.Web.UI.WebControls.Label lblSMSHelpline;
        protected global::Telerik.Web.UI.RadDropDownList ddlLanguage;
        protected global::Telerik.Web.UI.RadDropDownList ddlSMSTemplates;
        protected global::System.Web.UI.WebControls.Label lblPreview;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RightSideDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FunctionPanelHeaderDiv;
        protected global::System.Web.UI.WebControls.Label FunctionPanelHeaderLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RightSideContentDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FunctionPanel;
        protected global::Telerik.Web.UI.RadToolTip CreateSmsTemplateLblToolTip;
        protected global::System.Web.UI.WebControls.Label CreateSmsTemplateLbl;
        protected global::Telerik.Web.UI.RadToolTip EditSmsTemplateLblToolTip;
        protected global::System.Web.UI.WebControls.Label EditSmsTemplateLbl;
        protected global::Telerik.Web.UI.RadToolTip DeleteSmsTemplateLblToolTip;
        protected global::System.Web.UI.WebControls.Label DeleteSmsTemplateLbl;
        protected global::System.Web.UI.WebControls.Button btnCreateNewSMSTemplate;
        protected global::System.Web.UI.WebControls.Button btnEditSMSTemplate;
        protected global::System.Web.UI.WebControls.Button btnDeleteSMSTemplate;
        protected global::Telerik.Web.UI.RadWindowManager radWindowManager;
        protected global::Telerik.Web.UI.RadWindow RadSMSEditor;
        protected global::System.Web.UI.WebControls.Label lblEditorDescription;
        protected global::System.Web.UI.WebControls.TextBox txtDescription;
        protected global::Telerik.Web.UI.RadEditor RadEditorDK;
        protected global::System.Web.UI.WebControls.HiddenField txtID;
        protected global::System.Web.UI.WebControls.Button btnEditorSave;
        protected global::System.Web.UI.WebControls.Button btnEditorCancel;
        protected global::Telerik.Web.UI.RadWindow ErrorWindow;
        protected global::System.Web.UI.UpdatePanel ErrorUpdatePanel;
        protected global::System.Web.UI.WebControls.Panel ErrorPanel;
        protected global::System.Web.UI.WebControls.Label lblErrorHeadline;
        protected global::System.Web.UI.WebControls.Label lblErrorDescription;
        protected global::System.Web.UI.WebControls.ImageButton ibtnShowFullErrorDescription;
        protected global::System.Web.UI.WebControls.Label lblFullErrorDescription;
        protected global::System.Web.UI.WebControls.Button btnErrorOK;
        protected global::Telerik.Web.UI.RadWindow ConfirmWindow;
        protected global::System.Web.UI.WebControls.Label lblYesNoHeadline;
        protected global::System.Web.UI.WebControls.Label lblYesNoDescription;
        protected global::System.Web.UI.WebControls.Button btnYesNoOk;
        protected global::System.Web.UI.WebControls.Button btnYesNoCancel;
        protected global::Telerik.Web.UI.RadWindow RadInfoWindow;
        protected global::System.Web.UI.WebControls.Label lblInfoHeader;
        protected global::System.Web.UI.WebControls.Label lblInfoText;
        protected global::System.Web.UI.WebControls.Button btnOK;
    }
}
