namespace FenvoRo.Attendance
{
    public partial class Attendance
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl blazorBase;

        protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
    }
}
