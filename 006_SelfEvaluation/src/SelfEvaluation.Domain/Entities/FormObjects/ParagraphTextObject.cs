/*
 * A form object holding one multi-line text field, built from JSON or cloned. In both paths the
 * field gets a back-reference to the object that owns it.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class ParagraphTextObject : FormObjectBase, ISingleFieldFormObject<TextAreaField, JsonFormObjectProperties>
    {
        public virtual TextAreaField Field { get; set; }

        public ParagraphTextObject()
        {
        }

        public ParagraphTextObject(JsonFormObject json) : base(json)
        {
            // A JSON object without a field leaves Field null, and Clone then copies none.
            if (json.Field != null)
            {
                Field = new TextAreaField(json.Field) { FormObject = this };
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new ParagraphTextObject());
            if (Field != null)
            {
                copy.Field = (TextAreaField)Field.Clone();
                // Re-pointing makes the cloned field belong to the copy, whatever FormObject the
                // field clone carried.
                copy.Field.FormObject = copy;
            }
            return copy;
        }
    }
}
