/*
 * Base for views with a single answer: callers set Mode and SubmittedValue, and derived views
 * override SetFormObject and ParseSubmittedValue.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Forms.Partials
{
    public class SingleFieldFormObjectViewBase : System.Web.UI.UserControl, IFormObjectView
    {
        public FormObjectMode Mode { get; set; }

        public ResponseValue SubmittedValue { get; set; }

        public SingleFieldFormObjectViewBase()
        {
        }

        public virtual void SetFormObject(IFormObject formObject)
        {
        }

        public virtual ResponseValue ParseSubmittedValue()
        {
            // Returns null unless it is overridden; the derived views treat a null SubmittedValue
            // as no answer.
            return null;
        }
    }
}
