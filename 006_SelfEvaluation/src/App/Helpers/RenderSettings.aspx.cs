/*
 * Handles a post that carries a form object as JSON in the "formObject" field. It deserializes the
 * object, loads the settings user control whose file name comes from the object's ObjectType, and
 * hands the object to that control's typed ViewModel. It then adds the control to
 * phSettingsControl. The path is built by removing "Object" from ObjectType, so "DropDownObject"
 * loads "~/Admin/Evaluations/Partials/DropDownSettings.ascx". The cast chain assumes the loaded
 * control matches the runtime class. If ObjectType names a different type, the control cast throws
 * InvalidCastException. An object of a type outside the chain is added with ViewModel left unset.
 */
namespace SelfEvaluation.Forms
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Domain.Entities.FormObjects;
	using Helpers;
	using SelfEvaluation.Forms.Partials;

	public class RenderSettings : Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm settingsControlForm;
		/// <summary>
		/// Receives the loaded settings control at the end of OnLoad.
		/// </summary>
		protected PlaceHolder phSettingsControl;

		protected override void OnLoad(EventArgs e)
		{
			// get the current form object from our request
			var formObject = FormObjectHelper.DeserializeFromJson(Request.Form["formObject"]);

			// instantiate the associated form object control
			var formObjectSettingsControl = LoadControl(string.Format("~/Admin/Evaluations/Partials/{0}Settings.ascx", formObject.ObjectType.Replace("Object", "")));

			// cast a the type-specific object in order to databind to the control
			if (formObject is SingleLineTextObject)
				((SingleLineTextSettings) formObjectSettingsControl).ViewModel =
					(SingleLineTextObject) formObject;
			else if (formObject is EmailAddressObject)
				((EmailAddressSettings) formObjectSettingsControl).ViewModel =
					(EmailAddressObject) formObject;
			else if (formObject is ParagraphTextObject)
				((ParagraphTextSettings) formObjectSettingsControl).ViewModel =
					(ParagraphTextObject) formObject;
			else if (formObject is CheckboxesObject)
				((CheckboxesSettings) formObjectSettingsControl).ViewModel = (CheckboxesObject) formObject;
			else if (formObject is DropDownObject)
				((DropDownSettings) formObjectSettingsControl).ViewModel = (DropDownObject) formObject;
			else if (formObject is TableObject)
				((TableSettings) formObjectSettingsControl).ViewModel = (TableObject) formObject;
			else if (formObject is CheckedParagraphObject)
				((CheckedParagraphSettings) formObjectSettingsControl).ViewModel =
					(CheckedParagraphObject) formObject;
			else if (formObject is FileUploadObject)
				((FileUploadSettings) formObjectSettingsControl).ViewModel = (FileUploadObject) formObject;
			else if (formObject is PredefinedTextObject)
				((PredefinedTextSettings) formObjectSettingsControl).ViewModel =
					(PredefinedTextObject) formObject;
			else if (formObject is LineBreakObject)
				((LineBreakSettings) formObjectSettingsControl).ViewModel = (LineBreakObject) formObject;
			else if (formObject is SeparatorObject)
				((SeparatorSettings) formObjectSettingsControl).ViewModel = (SeparatorObject) formObject;

			// add our control to the form object placeholder
			phSettingsControl.Controls.Add(formObjectSettingsControl);
		}
	}
}
