/*
 * Declares a RadListView and a tooltip manager for the markup; the wired Load handler does
 * nothing, so no data is bound here.
 */
using System;
using System.Web.UI;
using Telerik.Web.UI;

namespace FenvoRo;

public class UserCountInfoPanel : UserControl
{
    protected RadListView RADSUserCount;
    protected RadToolTipManager AutoTooltipUserCount;

    public UserCountInfoPanel()
    {
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
