/*
 * Renders one free-text question as a list item, either with an editable multi-line box or with
 * the stored answer as encoded text. Question, Mode and Answer must be set before OnInit, since it
 * reads all three to build the controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Controls
{
    public class FreeTextAssessmentQuestionControl : UserControl, IAssessmentQuestionControl
    {
        private string answer;
        private TextBox txtAnswer;

        public FreeTextAssessmentQuestion Question { get; set; }
        public QuestionMode Mode { get; set; }

        public string Answer
        {
            // Once the edit box exists, its text, possibly changed by a postback, takes precedence
            // over the stored value.
            get { return txtAnswer != null ? txtAnswer.Text : answer; }
            set { answer = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new Literal { Text = "<li><div class=\"question\">" + HttpUtility.HtmlEncode(Question.QuestionText) + "</div>" });
            if (Mode == QuestionMode.Edit)
            {
                // An empty or null stored answer shows the question's default answer instead.
                txtAnswer = new TextBox { ID = "txtAnswer", TextMode = TextBoxMode.MultiLine, Text = string.IsNullOrEmpty(answer) ? Question.DefaultAnswer : answer };
                Controls.Add(txtAnswer);
            }
            else
            {
                Controls.Add(new Literal { Text = "<div class=\"answer\">" + HttpUtility.HtmlEncode(answer) + "</div>" });
            }
            Controls.Add(new Literal { Text = "</li>" });
        }
    }
}
