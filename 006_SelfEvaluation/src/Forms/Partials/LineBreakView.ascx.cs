/*
 * Renders a line break, a static form object with no input, whose visible styling depends on Mode.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Forms.Partials
{
    public class LineBreakView : StaticFormObjectViewBase
    {
        public LineBreakObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is LineBreakObject)
            {
                ViewModel = (LineBreakObject)formObject;
            }
        }

        /// <summary>
        /// A line break collects no answer, so this always returns a new empty list.
        /// </summary>
        public List<ResponseValue> ParseSubmittedValues()
        {
            var responseValues = new List<ResponseValue>();

            return responseValues;
        }

        protected string CssClass()
        {
            // Only Build mode gets the visible box class; View and Edit use the hidden class, and
            // any other mode keeps the default visible class.
            var cssClass = "linebreak-box";

            if (this.Mode == FormObjectMode.Build)
            {
                cssClass = "linebreak-box";
            }
            else if (this.Mode == FormObjectMode.View)
            {
                cssClass = "linebreak-box-hidden";
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                cssClass = "linebreak-box-hidden";
            }

            return cssClass;
        }

        protected string ObjectBoxStyles()
        {
            var style = string.Empty;

            // E.g. BottomMargin 20 gives "margin-bottom: 20px;".
            style = string.Format("margin-bottom: {0}px;", ViewModel.Properties.BottomMargin);

            return style;
        }
    }
}
