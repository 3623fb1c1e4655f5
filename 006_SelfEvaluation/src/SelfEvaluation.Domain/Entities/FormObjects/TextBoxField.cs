/*
 * A single-line text field whose form-builder markup comes from FormFieldHelper.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class TextBoxField : FormFieldBase
    {
        public TextBoxField()
        {
        }

        public TextBoxField(JsonFormField json) : base(json)
        {
        }

        public override string FormBuilderMarkup()
        {
            // The id is "Field" plus Id, as for TextAreaField; a null placeholder is passed as an
            // empty string.
            return FormFieldHelper.TextBoxMarkup("Field" + Id, Properties.PlaceHolder ?? string.Empty, Properties.Width);
        }

        public override IFormField Clone()
        {
            return CopyTo(new TextBoxField());
        }
    }
}
