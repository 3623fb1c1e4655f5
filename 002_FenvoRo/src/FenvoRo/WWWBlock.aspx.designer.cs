namespace FenvoRo
{
    public partial class WWWBlock
    {
        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;
        protected global::System.Web.UI.WebControls.ImageButton CloseButton;
        protected global::System.Web.UI.WebControls.Label HeaderLbl;
        protected global::System.Web.UI.WebControls.Label HelpLbl;
        protected global::System.Web.UI.WebControls.RadioButton BlockNextMinutesSection;
        protected global::System.Web.UI.WebControls.TextBox Slider_TargetControl;
        protected global::AjaxControlToolkit.SliderExtender NextMinutesSlider;
        protected global::System.Web.UI.WebControls.Label NextMinutesSliderValue;
        protected global::System.Web.UI.WebControls.RadioButton BlockPlanningSection;
        protected global::System.Web.UI.WebControls.Label BlockTimeLbl;
        protected global::Telerik.Web.UI.RadTimePicker RadBlockStartTime;
        protected global::System.Web.UI.WebControls.Label toTimeLbl;
        protected global::Telerik.Web.UI.RadTimePicker RadBlockEndTime;
        protected global::System.Web.UI.WebControls.Label DateLbl;
        protected global::Telerik.Web.UI.RadDatePicker radStartDate;
        protected global::System.Web.UI.WebControls.GridView ResultGridView;
        protected global::System.Web.UI.WebControls.Button OKButton;
        protected global::System.Web.UI.WebControls.Button NoneSelectedButton;
        protected global::System.Web.UI.WebControls.Panel NoneSelectedPopup;
        protected global::System.Web.UI.WebControls.Label NoneSelectedHeaderLbl;
        protected global::System.Web.UI.WebControls.Label NoneSelectedTextLbl;
        protected global::System.Web.UI.WebControls.Button NoneConfirm_Close;
        protected global::AjaxControlToolkit.ModalPopupExtender NoneSelectedDialog;
    }
}
