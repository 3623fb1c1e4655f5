/*
 * Renders a static block of predefined text that collects no answer.
 */
using System.Collections.Generic;
using System.Web;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Forms.Partials
{
    public class PredefinedTextView : StaticFormObjectViewBase
    {
        public PredefinedTextObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is PredefinedTextObject)
            {
                ViewModel = (PredefinedTextObject)formObject;
            }
        }

        /// <summary>
        /// Always returns a new empty list, since this object has no input.
        /// </summary>
        public List<ResponseValue> ParseSubmittedValues()
        {
            var responseValues = new List<ResponseValue>();

            return responseValues;
        }

        protected string ObjectBoxStyles()
        {
            var style = string.Empty;

            // E.g. BottomMargin 15 gives "margin-bottom: 15px;".
            style = string.Format("margin-bottom: {0}px;", ViewModel.Properties.BottomMargin);

            return style;
        }

        protected string EncodedBodyText()
        {
            // Returns the stored body text HTML-decoded, so "&lt;p&gt;" becomes "<p>".
            return HttpUtility.HtmlDecode(this.ViewModel.Properties.BodyText);
        }
    }
}
