/*
 * Settings control for a line-break object: it only holds the object in ViewModel and runs the
 * base load step.
 */
using System;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Forms.Partials
{
    public class LineBreakSettings : System.Web.UI.UserControl
    {
        public LineBreakObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
