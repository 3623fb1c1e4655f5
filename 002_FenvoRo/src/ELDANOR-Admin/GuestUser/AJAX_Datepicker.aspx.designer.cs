namespace FenvoRo
{
    public partial class AJAX_Datepicker
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager manager;
        protected global::System.Web.UI.WebControls.TextBox StartDate;
        protected global::System.Web.UI.WebControls.ImageButton DatePickerButton;
        protected global::AjaxControlToolkit.CalendarExtender DatePicker;
    }
}
