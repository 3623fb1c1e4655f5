/*
 * Builds the HTML snippets a table object's settings template needs from its TableObject
 * ViewModel: label formatting checkboxes, one editing row per column, and the Required and Show
 * When Empty checkboxes. Each method concatenates markup from FormFieldHelper, so ViewModel must
 * be assigned before the template renders.
 */
using System;
using System.Web.UI;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Forms.Partials {
    public class TableSettings : UserControl {
        public TableObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e) { }

        /// <summary>
        /// Each checkbox takes its checked state from LabelFormatting, and all three pass the same
        /// inline layout argument.
        /// </summary>
        protected string LabelFormattingControlsMarkup() {
            string markup = string.Empty;

            // Table label formatting
            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold, "inline");
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics, "inline");
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline, "inline");

            return markup;
        }

        /// <summary>
        /// Emits one div per column, tagged with the column id and holding a title text box of
        /// width 150 plus add and remove buttons. An empty column list yields an empty string.
        /// </summary>
        protected string ColumnControls() {
            string markup = string.Empty;

            foreach (TableObjectColumn column in ViewModel.Properties.Columns) {
                markup += @"<div data-field-id=""" + column.Id.ToString() + @""">";
                markup += FormFieldHelper.TextBoxMarkup(string.Empty, column.Title, 150);
                markup += @"<span class=""add-column-button button-increment""></span>";
                markup += @"<span class=""remove-column-button button-decrement""></span>";
                markup += "</div>";
            }

            return markup;
        }

        protected string RequiredControlMarkup() {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, string.Empty);
            return markup;
        }

        protected string ShowWhenEmptyControlMarkup() {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("show-when-empty", "Show When Empty", ViewModel.Properties.ShowWhenEmpty, string.Empty);
            return markup;
        }
    }
}
