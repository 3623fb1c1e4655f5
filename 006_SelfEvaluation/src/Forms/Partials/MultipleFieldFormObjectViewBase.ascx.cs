/*
 * Base for views whose object yields several answers: the caller sets Mode and SubmittedValues,
 * and derived views override SetFormObject and ParseSubmittedValues.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Forms.Partials
{
    public class MultipleFieldFormObjectViewBase : System.Web.UI.UserControl, IFormObjectView
    {
        public FormObjectMode Mode { get; set; }

        public List<ResponseValue> SubmittedValues { get; set; }

        public MultipleFieldFormObjectViewBase()
        {
            // Starts with an empty list rather than null, so derived views can enumerate it
            // without a null check.
            SubmittedValues = new List<ResponseValue>();
        }

        public virtual void SetFormObject(IFormObject formObject)
        {
        }

        public virtual List<ResponseValue> ParseSubmittedValues()
        {
            return new List<ResponseValue>();
        }
    }
}
