namespace SelfEvaluation.Forms.Partials
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Domain.Entities;
	using Domain.Entities.FormObjects;
	using Helpers;

	public class CheckboxesView : MultipleFieldFormObjectViewBase
	{
		protected PlaceHolder phField;
		public CheckboxesObject ViewModel { get; set; }

		// because the base class is so generic, this interface member
		// makes sure it's always typed to the proper subclass type
		public override void SetFormObject(IFormObject formObject)
		{
			if (formObject is CheckboxesObject)
				ViewModel = (CheckboxesObject) formObject;
		}

		public override List<ResponseValue> ParseSubmittedValues()
		{
			var responseValues = new List<ResponseValue>();

			// collect each one
			foreach (var fld in ViewModel.Fields)
			{
				var rawValue = FormFieldHelper.GetValueByFieldId(fld.Id, Request.Form);
				if (!string.IsNullOrEmpty(rawValue))
				{
					if (rawValue.ToLower() == "on")
					{
						var responseValue = new ResponseValue
						{
							Evaluation = ViewModel.Evaluation,
							Object = ViewModel,
							Field = fld,
							BoolValue = true,
							StringValue = fld.Properties.LabelText
						};
						responseValues.Add(responseValue);
					}
				}
			}

			return responseValues;
		}

		protected override void OnInit(EventArgs e)
		{
			// Determine number of columns
			var columns = ViewModel.Properties.LayoutColumns;
			var rows = (int) Math.Ceiling((double) ViewModel.Fields.Count/(double) columns);

			// Add an HTML table
			phField.Controls.Add(new Literal {Text = "<table>"});

			for (var i = 0; i < rows; i++)
			{
				phField.Controls.Add(new Literal {Text = "<tr>"});

				for (var j = 0; j < columns; j++)
				{
					// build the markup for the checkboxfield
					var fieldIndex = i*columns + j;

					// Start New Column
					phField.Controls.Add(new Literal {Text = "<td>"});

					// Check to see if we have a valid object
					if (fieldIndex < ViewModel.Fields.Count)
					{
						if (Mode == FormObjectMode.Build)
						{
							var checkBoxMarkup = ViewModel.Fields[fieldIndex].FormBuilderMarkup();
							var literal = new Literal();
							literal.Text = checkBoxMarkup;
							phField.Controls.Add(literal);
						}
						else if (Mode == FormObjectMode.View)
						{

							// create a context literal
							var literal = new Literal();

							// Get data
							var checkBoxValue =
								SubmittedValues.Find(
									x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);

							// Determine the markup we want to generate
							var markup = "<label class=\"checkbox {0}\">" + (ViewModel.Fields[fieldIndex].Properties.LabelText ?? "").Replace("{", "{{").Replace("}", "}}") + "</label>";
							var isChecked = checkBoxValue != null && checkBoxValue.BoolValue.HasValue ? checkBoxValue.BoolValue.Value : false;

							if (isChecked)
								markup = string.Format(markup, "checkbox-field-checked");
							else
								markup = string.Format(markup, "checkbox-field-unchecked");

							phField.Controls.Add(new Literal {Text = markup});
						}
						else if (Mode == FormObjectMode.Edit)
						{
							// create a context checkbox to check
							var checkBox = new CheckBox();
							checkBox.ID = "Field" + ViewModel.Fields[fieldIndex].Id;
							checkBox.Text = ViewModel.Fields[fieldIndex].Properties.LabelText;

							var checkBoxValue =
								SubmittedValues.Find(
									x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);

							var isChecked = checkBoxValue != null && checkBoxValue.BoolValue.HasValue ? checkBoxValue.BoolValue.Value : false;

							if (isChecked)
							{
								checkBox.Checked = true;
							}

							phField.Controls.Add(checkBox);
						}
					}

					// Wrap up form element
					phField.Controls.Add(new Literal {Text = "</td>"});
				}

				phField.Controls.Add(new Literal {Text = "</tr>"});
			}

			phField.Controls.Add(new Literal {Text = "</table>"});

			// Check to see if we should show by default
			if (Mode == FormObjectMode.View)
			{
				if (!ViewModel.Properties.ShowWhenEmpty &&
				    this.SubmittedValues.Count == 0)
				{
					// hide the control
					this.Visible = false;
				}

				if (this.SubmittedValues.Count == 0)
				{
					// hide the field PlaceHolder
					phField.Visible = false;
				}
			}
		}

		// Markup Helpers
		protected string CheckboxControlsMarkup()
		{
			var markup = string.Empty;

			var columns = ViewModel.Properties.LayoutColumns;
			var rows = (int) Math.Ceiling((double) ViewModel.Fields.Count/(double) columns);

			// we will wrap multiple checkboxes in an HTML table
			markup += "<table>";

			for (var i = 0; i < rows; i++)
			{
				markup += "<tr>";

				for (var j = 0; j < columns; j++)
				{
					// build the markup for the checkboxfield
					var fieldIndex = i*columns + j;

					// Start New Column
					markup += "<td>";

					// Check to see if we have a valid object
					if (fieldIndex < ViewModel.Fields.Count)
					{
						markup +=
							FormFieldHelper.CheckboxMarkup(string.Empty, ViewModel.Fields[fieldIndex].Properties.LabelText,
								false, string.Empty);
					}

					// Wrap up HTML markup
					markup += "</td>";
				}

				markup += "</tr>";
			}

			markup += "</table>";

			return markup;
		}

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
			styles = string.Format("margin-left: {0}px; margin-bottom: {1}px;",
				ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);
			return styles;
		}
	}
}
