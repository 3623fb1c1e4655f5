/*
 * Checkbox field rendered for the form builder under the id "Field" plus its Id, labelled with its
 * label text.
 */
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class CheckboxField : FormFieldBase
    {
        public CheckboxField()
        {
        }

        public CheckboxField(JsonFormField json) : base(json)
        {
        }

        public override string FormBuilderMarkup()
        {
            return FormFieldHelper.CheckboxMarkup("Field" + Id, Properties.LabelText, false, string.Empty);
        }

        public override IFormField Clone()
        {
            // The copy gets CopyTo's values but no Id, so its Id reads 0.
            return CopyTo(new CheckboxField());
        }
    }
}
