namespace SelfEvaluation.Forms.Partials
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Domain.Entities;
	using Domain.Entities.FormObjects;
	using Helpers;

	public class CheckedParagraphView : MultipleFieldFormObjectViewBase
	{
		protected PlaceHolder phField;
		protected PlaceHolder phScripts;
		protected Literal ltrTextAreaId;

		public CheckedParagraphObject ViewModel { get; set; }

		// because the base class is so generic, this interface member
		// makes sure it's always typed to the proper subclass type
		public override void SetFormObject(IFormObject formObject)
		{
			if (formObject is CheckedParagraphObject)
				ViewModel = (CheckedParagraphObject) formObject;
		}

		public override List<ResponseValue> ParseSubmittedValues()
		{
			var responseValues = new List<ResponseValue>();

			// Get the values from the request with the right key
			// Order in list matters - CheckBox first, then TextArea
			var checkBoxRawValue = FormFieldHelper.GetValueByFieldId(ViewModel.Checkbox.Id, Request.Form);
			var textAreaRawValue = FormFieldHelper.GetValueByFieldId(ViewModel.TextArea.Id, Request.Form);

			// CheckBox
			var isChecked = EvalCheckBoxValue(checkBoxRawValue, textAreaRawValue);
			var checkboxResponseValue = new ResponseValue
			{
				Evaluation = ViewModel.Evaluation,
				Object = ViewModel,
				Field = ViewModel.Checkbox,
				BoolValue = isChecked,
				StringValue = isChecked ? ViewModel.Checkbox.Properties.LabelText : string.Empty
			};
			responseValues.Add(checkboxResponseValue);

			// TextArea
			var textareaResponseValue = new ResponseValue
			{
				Evaluation = ViewModel.Evaluation,
				Object = ViewModel,
				Field = ViewModel.TextArea,
				StringValue = Server.UrlDecode(textAreaRawValue),
			};
			responseValues.Add(textareaResponseValue);

			// Return
			return responseValues;
		}

		protected override void OnInit(EventArgs e)
		{
			// build mode
			if (Mode == FormObjectMode.Build)
			{
				// Create Checkbox
				phField.Controls.Add(new Literal {Text = "<div>"});
				var checkBoxMarkup = ViewModel.Checkbox.FormBuilderMarkup();
				phField.Controls.Add(new Literal {Text = checkBoxMarkup});
				phField.Controls.Add(new Literal {Text = "</div>"});

				// Create TextArea
				// will have a Build Mode markup to describe layout
				phField.Controls.Add(new Literal {Text = "<div>"});
				var textAreaMarkup = ViewModel.TextArea.FormBuilderMarkup();
				phField.Controls.Add(new Literal {Text = textAreaMarkup});
				phField.Controls.Add(new Literal {Text = "</div>"});

				// hide the scripts PlaceHolder
				phScripts.Visible = false;
			}
			// view mode
			else if (Mode == FormObjectMode.View)
			{
				// Create the rendering container
				var checkBoxPanel = new Panel();
				checkBoxPanel.Style.Add("width", ViewModel.TextArea.Properties.Width + "px");
				var textAreaPanel = new Panel();
				textAreaPanel.Style.Add("width", ViewModel.TextArea.Properties.Width + "px");

				// Get data
				var checkBoxValue =
					SubmittedValues.Find(x => x.Field.Key == "checkbox");
				var textAreaValue =
					SubmittedValues.Find(x => x.Field.Key == "textarea");

				// Handle CheckBox

				// text
				var checkBoxMarkup = "<label class=\"checkbox {0}\">" + (ViewModel.Checkbox.Properties.LabelText ?? "").Replace("{", "{{").Replace("}", "}}") +
				                     "</label>";

				// add the right checkbox class
				if (CheckBoxIsChecked(checkBoxValue))
					checkBoxMarkup = string.Format(checkBoxMarkup, "checkbox-field-checked");
				else
					checkBoxMarkup = string.Format(checkBoxMarkup, "checkbox-field-unchecked");

				checkBoxPanel.Controls.Add(new Literal {Text = checkBoxMarkup});
				phField.Controls.Add(checkBoxPanel);

				// Handle TextArea
				if (textAreaValue != null)
				{
					var textAreaLiteral = new Literal();
					textAreaLiteral.Mode = LiteralMode.Encode;
					textAreaLiteral.Text = textAreaValue.StringValue;
					textAreaPanel.Controls.Add(textAreaLiteral);
				}

				phField.Controls.Add(textAreaPanel);

				// check to see if we should show by default
				if (!ViewModel.Properties.ShowWhenEmpty &&
				    !CheckBoxIsChecked(checkBoxValue) &&
				    !TextAreaHasText(textAreaValue))
				{
					// hide the control
					this.Visible = false;
				}

				if (!CheckBoxIsChecked(checkBoxValue) && !TextAreaHasText(textAreaValue))
				{
					// hide the field PlaceHolder
					phField.Visible = false;
				}

				// hide the scripts PlaceHolder
				phScripts.Visible = false;
			}
			// edit mode
			else if (Mode == FormObjectMode.Edit)
			{
				// Create Checkbox, get the right value
				var checkBox = new CheckBox();
				checkBox.ID = "Field" + ViewModel.Checkbox.Id;
				checkBox.Text = ViewModel.Checkbox.Properties.LabelText;

				// Find the right responses
				var checkBoxValue =
					SubmittedValues.Find(x => x.Field.Key == "checkbox");

				// Check to see if we should show as checked
				if (CheckBoxIsChecked(checkBoxValue))
				{
					checkBox.Checked = true;
				}

				phField.Controls.Add(checkBox);

				// Create TextArea, get the right value
				var textArea = new TextBox();
				textArea.ID = "Field" + ViewModel.TextArea.Id;
				textArea.TextMode = TextBoxMode.MultiLine;
				textArea.Style.Add("width", ViewModel.TextArea.Properties.Width + "px");
				textArea.Style.Add("height", ViewModel.TextArea.Properties.Height + "px");

				var textAreaValue = SubmittedValues.Find(x => x.Field.Key == "textarea");

				// Check to see if we should show text
				if (TextAreaHasText(textAreaValue))
				{
					textArea.Text = textAreaValue.StringValue;
				}

				phField.Controls.Add(textArea);

				// Expose client ID of textArea
				this.ltrTextAreaId.Text = textArea.ClientID;
			}
		}

		// Markup Helpers
		protected string RequiredIndicatorMarkup()
		{
			var markup = string.Empty;
			if (ViewModel.Properties.Required)
			{
				markup += "<span class=\"required-indicator\">*</span>";
			}
			return markup;
		}

		protected string ObjectBoxStyles()
		{
			var styles = string.Empty;
			styles = string.Format("width: {0}px; margin-left: {1}px; margin-bottom: {2}px;",
				ViewModel.TextArea.Properties.Width,
				ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);
			return styles;
		}

		protected string LabelStyles()
		{
			var styles = string.Empty;
			styles = string.Format("width: {0}px;",
				ViewModel.Properties.LabelWidth);
			return styles;
		}

		// Eval methods
		private bool EvalCheckBoxValue(string rawCheckBoxValue, string rawTextAreaValue)
		{
			// Check the checkbox value
			if (rawCheckBoxValue != null && rawCheckBoxValue.ToLower() == "on")
				return true;

			// If no luck, check the textarea value
			var thisContent = Server.UrlDecode(rawTextAreaValue);
			if (!string.IsNullOrEmpty(rawTextAreaValue) && thisContent != "<br>")
				return true;

			// Otherwise return false
			return false;
		}

		private bool CheckBoxIsChecked(ResponseValue checkBoxValue)
		{
			return checkBoxValue != null && checkBoxValue.BoolValue.HasValue ? checkBoxValue.BoolValue.Value : false;
		}

		private bool TextAreaHasText(ResponseValue textAreaValue)
		{
			return textAreaValue != null && !string.IsNullOrEmpty(textAreaValue.StringValue) &&
			       textAreaValue.StringValue != "<br>";
		}
	}
}
