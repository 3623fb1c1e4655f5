/*
 * A form object with no field of its own; the JSON constructor and Clone handle only the values
 * kept by FormObjectBase.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class LineBreakObject : FormObjectBase
    {
        public LineBreakObject()
        {
        }

        public LineBreakObject(JsonFormObject json) : base(json)
        {
        }

        public override IFormObject Clone()
        {
            return CopyTo(new LineBreakObject());
        }
    }
}
