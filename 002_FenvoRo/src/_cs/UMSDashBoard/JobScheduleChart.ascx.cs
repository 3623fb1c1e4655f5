/*
 * User control with no server logic; its Load handler is wired but empty.
 */
using System;
using System.Web.UI;

namespace FenvoRo;

public class JobScheduleChart : UserControl
{
    public JobScheduleChart()
    {
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
