/*
 * Renders one single-choice question plus a free-text details box as an <li> item, with both held
 * in one answer string. At init, the stored answer is used, else the question's default, else an
 * empty string. That value is split at its first newline into choice text and details. Edit mode
 * preselects the choice and fills a multi-line box; other modes show both parts encoded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Controls
{
    // the answer is the chosen text, then the details on the lines after it
    public class SingleAnswerWithDetailsAssessmentQuestionControl : UserControl, IAssessmentQuestionControl
    {
        private string answer;
        private RadioButtonList rblChoices;
        private TextBox txtDetails;

        public SingleAnswerWithDetailsAssessmentQuestion Question { get; set; }
        public QuestionMode Mode { get; set; }

        public string Answer
        {
            get
            {
                if (rblChoices == null)
                {
                    return answer;
                }
                // Empty details give only the selection, so "Yes" round-trips as "Yes". Otherwise
                // the details follow a newline, as in "Yes", newline, "see note".
                return string.IsNullOrEmpty(txtDetails.Text) ? rblChoices.SelectedValue : rblChoices.SelectedValue + Environment.NewLine + txtDetails.Text;
            }
            set { answer = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new Literal { Text = "<li><div class=\"question\">" + HttpUtility.HtmlEncode(Question.QuestionText) + "</div>" });
            var current = string.IsNullOrEmpty(answer) ? Question.DefaultAnswer ?? string.Empty : answer;
            // Only the first newline splits the text, so the details keep their own line breaks.
            // "No", newline, "line1", newline, "line2" gives choice "No" and details "line1",
            // newline, "line2".
            var lineBreak = current.IndexOf(Environment.NewLine, StringComparison.Ordinal);
            var choiceText = lineBreak < 0 ? current : current.Substring(0, lineBreak);
            var details = lineBreak < 0 ? string.Empty : current.Substring(lineBreak + Environment.NewLine.Length);
            if (Mode == QuestionMode.Edit)
            {
                rblChoices = new RadioButtonList { ID = "rblChoices" };
                foreach (var choice in Question.Choices)
                {
                    // A choice text that matches no item leaves the radio list unselected, but the
                    // details are still filled.
                    rblChoices.Items.Add(new ListItem(choice) { Selected = choice == choiceText });
                }
                txtDetails = new TextBox { ID = "txtDetails", TextMode = TextBoxMode.MultiLine, Text = details };
                Controls.Add(rblChoices);
                Controls.Add(txtDetails);
            }
            else
            {
                Controls.Add(new Literal { Text = "<div class=\"answer\">" + HttpUtility.HtmlEncode(choiceText) + "</div><div class=\"details\">" + HttpUtility.HtmlEncode(details) + "</div>" });
            }
            Controls.Add(new Literal { Text = "</li>" });
        }
    }
}
