/*
 * Form object wrapping one file upload field, built from JSON or cloned with the field reparented
 * to the copy.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class FileUploadObject : FormObjectBase, ISingleFieldFormObject<FileUploadField, JsonFormObjectProperties>
    {
        public virtual FileUploadField Field { get; set; }

        public FileUploadObject()
        {
        }

        public FileUploadObject(JsonFormObject json) : base(json)
        {
            // No field JSON leaves Field null.
            if (json.Field != null)
            {
                Field = new FileUploadField(json.Field) { FormObject = this };
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new FileUploadObject());
            if (Field != null)
            {
                // The copy gets its own field rather than sharing this one.
                copy.Field = (FileUploadField)Field.Clone();
                copy.Field.FormObject = copy;
            }
            return copy;
        }
    }
}
