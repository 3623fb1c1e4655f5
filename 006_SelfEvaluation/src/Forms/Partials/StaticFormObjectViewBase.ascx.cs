/*
 * Base for views that collect no answer; it carries only Mode and an empty SetFormObject for
 * derived views to override.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Forms.Partials
{
    public class StaticFormObjectViewBase : System.Web.UI.UserControl, IFormObjectView
    {
        public FormObjectMode Mode { get; set; }

        public StaticFormObjectViewBase()
        {
        }

        public virtual void SetFormObject(IFormObject formObject)
        {
        }
    }
}
