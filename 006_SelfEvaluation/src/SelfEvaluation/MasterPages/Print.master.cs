/*
 * Code-behind for the print master page. Its load handler does nothing, so pages using it get only
 * what the markup defines.
 */
using System;
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.MasterPages
{
    public partial class Print : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
