/*
 * Holds a day count, set through DaysBack, and copies it into the txtDaysBackIn text box each time
 * the control loads.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace FenvoRo;

public class SMSInMicroChart : UserControl
{
    protected HtmlGenericControl SMSIn_column;
    protected RadHtmlChart SMSInChart;
    protected TextBox txtDaysBackIn;

    private int _daysBack;

    public SMSInMicroChart()
    {
        // Hooking Load here means DaysBack must be set before the load event for its value to
        // appear in the box.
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
