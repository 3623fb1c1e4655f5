/*
 * A field-less form object whose construction from JSON and cloning both rest entirely on
 * FormObjectBase and CopyTo.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class SeparatorObject : FormObjectBase
    {
        public SeparatorObject()
        {
        }

        public SeparatorObject(JsonFormObject json) : base(json)
        {
        }

        public override IFormObject Clone()
        {
            return CopyTo(new SeparatorObject());
        }
    }
}
