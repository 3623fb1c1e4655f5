/*
 * A form object with no field; its JSON constructor and Clone cover only the values that
 * FormObjectBase keeps and copies.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class PredefinedTextObject : FormObjectBase
    {
        public PredefinedTextObject()
        {
        }

        public PredefinedTextObject(JsonFormObject json) : base(json)
        {
        }

        public override IFormObject Clone()
        {
            return CopyTo(new PredefinedTextObject());
        }
    }
}
