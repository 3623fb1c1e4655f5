/*
 * Renders one single-line text field in one of three modes and turns its posted form value back
 * into a response. SetFormObject must supply the view model before OnInit runs, because every mode
 * reads ViewModel and its Field. OnInit adds the mode's controls to phField, and
 * ParseSubmittedValue later reads Request.Form by that same field's id. The style and indicator
 * helpers read the object's own properties, while the input width comes from the field's separate
 * properties.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelfEvaluation.Forms.Partials {
    public class SingleLineTextView : SingleFieldFormObjectViewBase {
        protected PlaceHolder phField;

        public SingleLineTextObject ViewModel { get; set; }

        /// <summary>
        /// Any other object type is ignored and leaves ViewModel as it was, so a mismatched object
        /// reaches OnInit with a null or earlier view model.
        /// </summary>
        public override void SetFormObject(IFormObject formObject) {
            if (formObject is SingleLineTextObject) {
                ViewModel = (SingleLineTextObject)formObject;
            }
        }

        /// <summary>
        /// Bundles the posted string with the evaluation, object and field so each answer can be
        /// tied back to where it came from.
        /// </summary>
        public override ResponseValue ParseSubmittedValue() {
            ResponseValue responseValue = new ResponseValue();
            responseValue.Evaluation = ViewModel.Evaluation;
            responseValue.Object = ViewModel;
            responseValue.Field = ViewModel.Field;
            responseValue.StringValue = FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form);
            return responseValue;
        }

        protected override void OnInit(EventArgs e) {
            if (Mode == FormObjectMode.Build) {
                // Build mode inserts the field's builder markup as is, with no encoding.
                string fieldMarkup = ViewModel.Field.FormBuilderMarkup();

                Literal ltrField = new Literal();
                ltrField.Text = fieldMarkup;

                phField.Controls.Add(ltrField);
            }
            else if (Mode == FormObjectMode.View) {
                Panel divField = new Panel();
                divField.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

                if (SubmittedValue != null) {
                    Literal ltrField = new Literal();
                    // A Literal writes its text raw, so the stored answer is HTML-encoded here.
                    ltrField.Text = System.Web.HttpUtility.HtmlEncode(SubmittedValue.StringValue);
                    divField.Controls.Add(ltrField);
                }

                phField.Controls.Add(divField);

                // With no submitted value, the whole control hides when ShowWhenEmpty is off.
                // Otherwise only the placeholder hides, and the label and box stay on the page.
                if (ViewModel.Properties.ShowWhenEmpty == false && SubmittedValue == null) {
                    this.Visible = false;
                }

                if (SubmittedValue == null) {
                    phField.Visible = false;
                }
            }
            else if (Mode == FormObjectMode.Edit) {
                TextBox txtField = new TextBox();
                // The ID is built from the field id, so field 7 gives Field7, which keeps each box
                // distinct on the form.
                txtField.ID = "Field" + ViewModel.Field.Id.ToString();
                txtField.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

                if (SubmittedValue != null) {
                    txtField.Text = SubmittedValue.StringValue;
                }

                phField.Controls.Add(txtField);
            }
        }

        protected string RequiredIndicatorMarkup() {
            string markup = string.Empty;
            if (ViewModel.Properties.Required) {
                markup += @"<span class=""required-indicator"">*</span>";
            }
            return markup;
        }

        protected string ObjectBoxStyles() {
            string styles = string.Empty;
            styles = string.Format("margin-left: {0}px; margin-bottom: {1}px;", ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);
            return styles;
        }

        protected string LabelStyles() {
            string styles = string.Empty;
            styles = string.Format("width: {0}px;", ViewModel.Properties.LabelWidth);
            return styles;
        }
    }
}
