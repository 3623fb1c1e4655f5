/*
 * Stores a day count through DaysBack and writes it into the txtDaysBackOut text box on every
 * load, in the same way as the SMSInMicroChart control.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace FenvoRo;

public class SMSOutMicroChart : UserControl
{
    protected HtmlGenericControl SMSOut_column;
    protected RadHtmlChart SMSOutChart;
    protected TextBox txtDaysBackOut;

    private int _daysBack;

    public SMSOutMicroChart()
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
        // An unset DaysBack keeps the int default of 0, so the box then shows "0".
        txtDaysBackOut.Text = DaysBack.ToString();
    }
}
