/*
 * A multi-line text field that renders itself as a sized textarea for the form builder.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class TextAreaField : FormFieldBase
    {
        public TextAreaField()
        {
        }

        public TextAreaField(JsonFormField json) : base(json)
        {
        }

        public override string FormBuilderMarkup()
        {
            // For Id 7, Width 300 and Height 100 this gives id="Field7" and style "width: 300px;
            // height: 100px;".
            return string.Format("<textarea id=\"Field{0}\" style=\"width: {1}px; height: {2}px;\"></textarea>", Id, Properties.Width, Properties.Height);
        }

        public override IFormField Clone()
        {
            return CopyTo(new TextAreaField());
        }
    }
}
