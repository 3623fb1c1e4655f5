/*
 * Renders one multi-line paragraph-text form object in Build, View or Edit mode and reads its
 * submitted value back. SetFormObject must first supply the ParagraphTextObject, since the other
 * members dereference ViewModel. The posted value is HTML-decoded when parsed, and the Literal
 * encodes it again when it is shown in View mode. The phScripts placeholder is hidden in Build and
 * View modes. In Edit mode phScripts is left as it is, and ltrTextAreaId receives the text area's
 * client id.
 */
using System;
using System.Web;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Forms.Partials
{
    public class ParagraphTextView : SingleFieldFormObjectViewBase
    {
        protected System.Web.UI.WebControls.PlaceHolder phField;
        protected System.Web.UI.WebControls.PlaceHolder phScripts;
        protected System.Web.UI.WebControls.Literal ltrTextAreaId;

        public ParagraphTextObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            // Any other form object type leaves ViewModel unchanged, so it stays null if no
            // paragraph object was ever given.
            if (formObject is ParagraphTextObject)
            {
                ViewModel = (ParagraphTextObject)formObject;
            }
        }

        public override ResponseValue ParseSubmittedValue()
        {
            var responseValue = new ResponseValue();
            responseValue.Evaluation = ViewModel.Evaluation;
            responseValue.Object = ViewModel;
            responseValue.Field = ViewModel.Field;
            // Unlike the email view, the posted text is HTML-decoded before it is stored, so "a
            // &amp; b" becomes "a & b".
            responseValue.StringValue = HttpUtility.HtmlDecode(FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form));

            return responseValue;
        }

        protected override void OnInit(EventArgs e)
        {
            if (this.Mode == FormObjectMode.Build)
            {
                var markup = ViewModel.Field.FormBuilderMarkup();
                this.phField.Controls.Add(new System.Web.UI.WebControls.Literal() { Text = markup });
                // Scripts are suppressed here because no text area is created in Build mode.
                this.phScripts.Visible = false;
            }
            else if (this.Mode == FormObjectMode.View)
            {
                var panel = new System.Web.UI.WebControls.Panel();
                panel.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

                if (this.SubmittedValue != null)
                {
                    // Encode mode escapes the answer on output, so stored markup such as "<b>"
                    // appears as literal text instead of formatting.
                    panel.Controls.Add(new System.Web.UI.WebControls.Literal() { Text = this.SubmittedValue.StringValue, Mode = System.Web.UI.WebControls.LiteralMode.Encode });
                }

                this.phField.Controls.Add(panel);

                // An answer that is null, empty or exactly "<br>" counts as empty. With
                // ShowWhenEmpty false, such an answer hides the whole control.
                if (this.ViewModel.Properties.ShowWhenEmpty == false && (this.SubmittedValue == null || string.IsNullOrEmpty(this.SubmittedValue.StringValue) || this.SubmittedValue.StringValue == "<br>"))
                {
                    this.Visible = false;
                }

                // The same empty test hides only the field placeholder when ShowWhenEmpty is true,
                // so the blank answer box is not drawn while the rest of the control remains.
                if (this.SubmittedValue == null || string.IsNullOrEmpty(this.SubmittedValue.StringValue) || this.SubmittedValue.StringValue == "<br>")
                {
                    this.phField.Visible = false;
                }

                this.phScripts.Visible = false;
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                var tb = new System.Web.UI.WebControls.TextBox();
                tb.ID = "Field" + ViewModel.Field.Id.ToString();
                tb.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
                // Width and height both come from the field's properties in pixels, so 300 and 100
                // give "300px" and "100px".
                tb.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");
                tb.Style.Add("height", ViewModel.Field.Properties.Height.ToString() + "px");

                if (this.SubmittedValue != null)
                {
                    tb.Text = this.SubmittedValue.StringValue;
                }

                this.phField.Controls.Add(tb);

                // The text area's client-side id is published through ltrTextAreaId. It is read
                // only after the box is added to phField, so that its place in the control tree is
                // already known.
                this.ltrTextAreaId.Text = tb.ClientID;
            }
        }

        protected string RequiredIndicatorMarkup()
        {
            var markup = string.Empty;

            if (this.ViewModel.Properties.Required == true)
            {
                markup += "<span class=\"required-indicator\">*</span>";
            }

            return markup;
        }

        protected string ObjectBoxStyles()
        {
            var style = string.Empty;

            // Unlike the email view, the box style also carries the field width. For example,
            // width 300, LeftMargin 10 and BottomMargin 5 give "width: 300px; margin-left: 10px;
            // margin-bottom: 5px;".
            style = string.Format("width: {0}px; margin-left: {1}px; margin-bottom: {2}px;", ViewModel.Field.Properties.Width, ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);

            return style;
        }

        protected string LabelStyles()
        {
            var style = string.Empty;

            // For example, LabelWidth 120 yields "width: 120px;".
            style = string.Format("width: {0}px;", ViewModel.Properties.LabelWidth);

            return style;
        }
    }
}
