namespace FenvoRo
{
    public partial class DatePicker
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Calendar Calendar1;

        protected global::System.Web.UI.WebControls.TextBox minDate;

        protected global::System.Web.UI.WebControls.TextBox maxDate;
    }
}
