/*
 * Produces the HTML for a checked paragraph object's settings panel, using the same label
 * formatting, required, private and show-when-empty checkboxes as the other settings controls but
 * no layout or choice editors. Each method reads ViewModel, which must be assigned before
 * rendering, and returns a string built by FormFieldHelper.CheckboxMarkup.
 */
namespace SelfEvaluation.Forms.Partials
{
	using System;
	using System.Web.UI;
	using Domain.Entities.FormObjects;
	using Helpers;

	public class CheckedParagraphSettings : UserControl
	{
		public CheckedParagraphObject ViewModel { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// The checkboxes are appended in the order bold, italics, underline, all inline.
		/// </summary>
		protected string LabelFormattingControlsMarkup()
		{
			var markup = string.Empty;

			markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold",
				ViewModel.Properties.LabelFormatting.Bold, "inline");
			markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics",
				ViewModel.Properties.LabelFormatting.Italics, "inline");
			markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline",
				ViewModel.Properties.LabelFormatting.Underline, "inline");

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
		/// The flag comes from ViewModel.Private, not from ViewModel.Properties.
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
