/*
 * A form object holding one single-line text box, built from JSON or cloned. Either way, the text
 * box is given a back-reference to its owning object.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class SingleLineTextObject : FormObjectBase, ISingleFieldFormObject<TextBoxField, JsonFormObjectProperties>
    {
        public virtual TextBoxField Field { get; set; }

        public SingleLineTextObject()
        {
        }

        public SingleLineTextObject(JsonFormObject json) : base(json)
        {
            // Without a JSON field, Field stays null and Clone copies none.
            if (json.Field != null)
            {
                Field = new TextBoxField(json.Field) { FormObject = this };
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new SingleLineTextObject());
            if (Field != null)
            {
                copy.Field = (TextBoxField)Field.Clone();
                // Points the cloned text box at the copy instead of leaving it attached to an
                // earlier owner.
                copy.Field.FormObject = copy;
            }
            return copy;
        }
    }
}
