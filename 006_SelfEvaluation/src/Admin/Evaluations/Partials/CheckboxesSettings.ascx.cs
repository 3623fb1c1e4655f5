/*
 * Builds the HTML fragments for the settings panel of a checkboxes form object. Every method reads
 * ViewModel, so it must be assigned before any of them runs. Each method starts from an empty
 * string, appends pieces from FormFieldHelper or literal tags, and returns the result. The layout
 * method emits one option per column count, and the choice method emits one editable row per
 * field.
 */
namespace SelfEvaluation.Forms.Partials
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using Domain.Entities.FormObjects;
	using Helpers;

	public class CheckboxesSettings : UserControl
	{
		public CheckboxesObject ViewModel { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Emits three inline checkboxes in a fixed order (bold, italics, underline), each checked
		/// from the matching LabelFormatting flag.
		/// </summary>
		protected string LabelFormattingControlsMarkup()
		{
			var markup = string.Empty;

			markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold, "inline");
			markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics, "inline");
			markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline, "inline");

			return markup;
		}

		protected string LayoutControlMarkup()
		{
			var markup = string.Empty;

			// Maps the text shown to the user to the column count written as the option value.
			var layoutChoices = new Dictionary<string, int>();
			layoutChoices.Add("One Column", 1);
			layoutChoices.Add("Two Column", 2);
			layoutChoices.Add("Three Column", 3);
			layoutChoices.Add("Four Column", 4);

			foreach (var choice in layoutChoices.Keys)
			{
				// Only the option whose count equals LayoutColumns is marked selected. With
				// LayoutColumns 2, "Two Column" gets selected="true"; with a value outside 1 to 4,
				// no option is marked.
				if (layoutChoices[choice] == ViewModel.Properties.LayoutColumns)
				{
					markup += "<option value=\"" + layoutChoices[choice] + "\" selected=\"true\">" + choice + "</option>";
				}
				else
				{
					markup += "<option value=\"" + layoutChoices[choice] + "\">" + choice + "</option>";
				}
			}

			return markup;
		}

		protected string ChoiceControlsMarkup()
		{
			var markup = string.Empty;
			// Each field in ViewModel.Fields gets a row holding its Id in data-field-id, a text
			// box prefilled with its LabelText, and add and remove buttons. An empty Fields
			// collection returns an empty string.
			foreach (var checkboxField in ViewModel.Fields)
			{
				markup += "<div data-field-id=\"" + checkboxField.Id + "\">";
				markup += FormFieldHelper.TextBoxMarkup(string.Empty, checkboxField.Properties.LabelText,
					140);
				markup += "<span class=\"add-choice-button button-increment\"></span>";
				markup += "<span class=\"remove-choice-button button-decrement\"></span>";
				markup += "</div>";
			}

			return markup;
		}

		protected string RequiredControlMarkup()
		{
			var markup = string.Empty;
			markup += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required,
				string.Empty);
			return markup;
		}

		/// <summary>
		/// Private is read from the object itself, while Required and ShowWhenEmpty come from its
		/// Properties.
		/// </summary>
		protected string PrivateControlMarkup()
		{
			var markup = string.Empty;
			markup += FormFieldHelper.CheckboxMarkup("field-is-private", "Private", ViewModel.Private, string.Empty);
			return markup;
		}

		protected string ShowWhenEmptyControlMarkup()
		{
			var markup = string.Empty;
			markup += FormFieldHelper.CheckboxMarkup("show-when-empty", "Show When Empty",
				ViewModel.Properties.ShowWhenEmpty, string.Empty);
			return markup;
		}
	}
}
