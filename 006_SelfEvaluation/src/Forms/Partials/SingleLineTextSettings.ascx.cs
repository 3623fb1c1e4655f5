/*
 * Builds the checkbox markup for a single-line text field's settings panel, with each method
 * turning one current value from ViewModel into a checkbox. ViewModel must be assigned before
 * rendering calls these methods.
 */
using System;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Forms.Partials
{
    public class SingleLineTextSettings : System.Web.UI.UserControl
    {
        public SingleLineTextObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
        }

        protected string LabelFormattingControlsMarkup()
        {
            var markup = string.Empty;

            // The three formatting checkboxes are concatenated in the order bold, italics,
            // underline, all with the "inline" option; the single checkboxes below pass an empty
            // string.
            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", this.ViewModel.Properties.LabelFormatting.Bold, "inline");
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", this.ViewModel.Properties.LabelFormatting.Italics, "inline");
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", this.ViewModel.Properties.LabelFormatting.Underline, "inline");

            return markup;
        }

        protected string RequiredControlMarkup()
        {
            var markup = string.Empty;

            markup += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, string.Empty);

            return markup;
        }

        protected string PrivateControlMarkup()
        {
            var markup = string.Empty;

            // The private flag is read from the object itself, not from its Properties.
            markup += FormFieldHelper.CheckboxMarkup("field-is-private", "Private", ViewModel.Private, string.Empty);

            return markup;
        }

        protected string ShowWhenEmptyControlMarkup()
        {
            var markup = string.Empty;

            // This flag decides whether View mode hides the whole control when the field has no
            // answer.
            markup += FormFieldHelper.CheckboxMarkup("show-when-empty", "Show When Empty", ViewModel.Properties.ShowWhenEmpty, string.Empty);

            return markup;
        }
    }
}
