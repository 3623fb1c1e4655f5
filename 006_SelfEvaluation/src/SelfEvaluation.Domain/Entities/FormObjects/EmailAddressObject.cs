/*
 * Form object holding one TextBoxField for an email address, built from JSON or cloned with the
 * field reparented to the copy.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class EmailAddressObject : FormObjectBase, ISingleFieldFormObject<TextBoxField, JsonFormObjectProperties>
    {
        public virtual TextBoxField Field { get; set; }

        public EmailAddressObject()
        {
        }

        public EmailAddressObject(JsonFormObject json) : base(json)
        {
            // Field stays null without field JSON, and Clone keeps it null.
            if (json.Field != null)
            {
                Field = new TextBoxField(json.Field) { FormObject = this };
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new EmailAddressObject());
            if (Field != null)
            {
                // The copy gets its own field copy rather than sharing the original field.
                copy.Field = (TextBoxField)Field.Clone();
                copy.Field.FormObject = copy;
            }
            return copy;
        }
    }
}
