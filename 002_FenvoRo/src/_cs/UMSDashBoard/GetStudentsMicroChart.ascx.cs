/*
 * Passes a day count from the hosting page to the chart markup: on each load DaysBack is written
 * into the txtDaysBackIn text box. DaysBack must be set before this control's Load runs, or the
 * box shows 0.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace FenvoRo;

public class GetStudentsMicroChart : UserControl
{
    protected HtmlGenericControl getstudentsLog_column;
    protected RadHtmlChart getstudentsLogChart;
    protected TextBox txtDaysBackIn;

    private int _daysBack;

    public GetStudentsMicroChart()
    {
        Load += Page_Load;
    }

    /// <summary>
    ///     Antal dage der går tilbage søges
    /// </summary>
    public int DaysBack
    {
        get => _daysBack;
        set => _daysBack = value;
    }

    /// <summary>
    ///     Page_Load
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        txtDaysBackIn.Text = DaysBack.ToString();
    }
}
