/*
 * Code-behind for the two-column master page. Its OnLoad override only calls the base method, so
 * loading behaves exactly as in a plain master page.
 */
using System;
using System.Web.UI;
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.MasterPages
{
    public partial class TwoColumn : System.Web.UI.MasterPage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
