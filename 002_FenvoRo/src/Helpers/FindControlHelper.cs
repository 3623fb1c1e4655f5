/*
 * Extends Control with a depth-first search that returns the first control with the given ID, or
 * null when none matches or the start control is null.
 */
using System.Web.UI;

namespace FenvoRo.Helpers
{
    public static class FindControlHelper
    {
        public static Control FindControlRecursive(this Control control, string id)
        {
            if (control == null)
                return null;

            //try to find the control at the current level
            Control ctrl = control.FindControl(id);

            if (ctrl == null)
            {
                //search the children
                foreach (Control child in control.Controls)
                {
                    // Children are searched in order, and the first subtree that has a match wins.
                    ctrl = FindControlRecursive(child, id);

                    if (ctrl != null)
                        break;
                }
            }
            return ctrl;
        }
    }
}
