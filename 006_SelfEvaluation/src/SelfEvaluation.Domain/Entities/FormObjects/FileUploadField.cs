/*
 * File input field with no choices of its own, rendered with its id and width.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class FileUploadField : FormFieldBase
    {
        public FileUploadField()
        {
        }

        public FileUploadField(JsonFormField json) : base(json)
        {
        }

        public override string FormBuilderMarkup()
        {
            // E.g. Id 9 and width 300 give `<input id="Field9" type="file" style="width: 300px;"
            // />`.
            return string.Format("<input id=\"Field{0}\" type=\"file\" style=\"width: {1}px;\" />", Id, Properties.Width);
        }

        public override IFormField Clone()
        {
            return CopyTo(new FileUploadField());
        }
    }
}
