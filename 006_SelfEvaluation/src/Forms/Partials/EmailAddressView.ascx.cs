/*
 * Renders one email-address form object in Build, View or Edit mode and reads its submitted value
 * back. SetFormObject must first supply the EmailAddressObject, since OnInit, ParseSubmittedValue
 * and the style helpers all dereference ViewModel. Build mode injects the field's builder markup.
 * View mode shows the stored answer HTML-encoded inside a fixed-width panel. Edit mode adds a text
 * box prefilled with the answer. The protected helpers return inline CSS and HTML fragments built
 * from the object's properties.
 */
using System;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Forms.Partials
{
    public class EmailAddressView : SingleFieldFormObjectViewBase
    {
        protected System.Web.UI.WebControls.PlaceHolder phField;

        public EmailAddressObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            // Other form object types are ignored and ViewModel keeps its old value, so it stays
            // null if no matching object was ever passed.
            if (formObject is EmailAddressObject)
            {
                ViewModel = (EmailAddressObject)formObject;
            }
        }

        public override ResponseValue ParseSubmittedValue()
        {
            var responseValue = new ResponseValue();
            responseValue.Evaluation = ViewModel.Evaluation;
            responseValue.Object = ViewModel;
            responseValue.Field = ViewModel.Field;
            // The answer is looked up in the posted form by field id and kept as the raw posted
            // string, with no decoding.
            responseValue.StringValue = FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form);

            return responseValue;
        }

        protected override void OnInit(EventArgs e)
        {
            if (this.Mode == FormObjectMode.Build)
            {
                var markup = ViewModel.Field.FormBuilderMarkup();
                this.phField.Controls.Add(new System.Web.UI.WebControls.Literal() { Text = markup });
            }
            else if (this.Mode == FormObjectMode.View)
            {
                var panel = new System.Web.UI.WebControls.Panel();
                panel.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

                // With no stored answer the panel is added empty.
                if (this.SubmittedValue != null)
                {
                    panel.Controls.Add(new System.Web.UI.WebControls.Literal() { Text = System.Web.HttpUtility.HtmlEncode(this.SubmittedValue.StringValue) });
                }

                this.phField.Controls.Add(panel);

                // When ShowWhenEmpty is false, a missing answer hides the whole control. Otherwise
                // only the field placeholder below is hidden and the rest of the control stays
                // visible.
                if (this.ViewModel.Properties.ShowWhenEmpty == false && this.SubmittedValue == null)
                {
                    this.Visible = false;
                }

                if (this.SubmittedValue == null)
                {
                    this.phField.Visible = false;
                }
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                var tb = new System.Web.UI.WebControls.TextBox();
                // The ID joins "Field" with the field id, so field 42 gives "Field42";
                // ParseSubmittedValue reads the post back by that same field id.
                tb.ID = "Field" + ViewModel.Field.Id.ToString();
                tb.Style.Add("width", ViewModel.Field.Properties.Width.ToString());

                if (this.SubmittedValue != null)
                {
                    tb.Text = this.SubmittedValue.StringValue;
                }

                this.phField.Controls.Add(tb);
            }
        }

        protected string RequiredIndicatorMarkup()
        {
            var markup = string.Empty;

            // Optional fields get an empty string, so the asterisk span appears only when Required
            // is true.
            if (this.ViewModel.Properties.Required == true)
            {
                markup += "<span class=\"required-indicator\">*</span>";
            }

            return markup;
        }

        protected string ObjectBoxStyles()
        {
            var style = string.Empty;

            // For example, LeftMargin 10 and BottomMargin 5 give "margin-left: 10px;
            // margin-bottom: 5px;".
            style = string.Format("margin-left: {0}px; margin-bottom: {1}px;", ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);

            return style;
        }

        protected string LabelStyles()
        {
            var style = string.Empty;

            style = string.Format("width: {0}px;", ViewModel.Properties.LabelWidth);

            return style;
        }
    }
}
