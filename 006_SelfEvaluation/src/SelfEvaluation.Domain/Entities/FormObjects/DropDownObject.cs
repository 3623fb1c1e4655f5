/*
 * Form object wrapping one drop-down field, built from JSON or cloned with the field reparented to
 * the copy.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class DropDownObject : FormObjectBase, ISingleFieldFormObject<DropDownField, JsonFormObjectProperties>
    {
        public virtual DropDownField Field { get; set; }

        public DropDownObject()
        {
        }

        public DropDownObject(JsonFormObject json) : base(json)
        {
            // With no field JSON, Field stays null, which Clone checks for.
            if (json.Field != null)
            {
                Field = new DropDownField(json.Field) { FormObject = this };
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new DropDownObject());
            if (Field != null)
            {
                // The field is deep-copied and then pointed at the new object.
                copy.Field = (DropDownField)Field.Clone();
                copy.Field.FormObject = copy;
            }
            return copy;
        }
    }
}
