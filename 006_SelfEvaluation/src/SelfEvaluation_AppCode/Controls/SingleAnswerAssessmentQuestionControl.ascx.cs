/*
 * Renders one single-choice question as an <li> item. In Edit mode it shows a radio list with the
 * stored answer preselected, or the question's default when there is none. In other modes it shows
 * the stored answer as encoded text. Answer must be set before OnInit to be shown.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Controls
{
    public class SingleAnswerAssessmentQuestionControl : UserControl, IAssessmentQuestionControl
    {
        private string answer;
        private RadioButtonList rblChoices;

        public SingleAnswerAssessmentQuestion Question { get; set; }
        public QuestionMode Mode { get; set; }

        public string Answer
        {
            // Once the radio list exists (Edit mode, after init), this returns the current
            // selection, which is empty when nothing is chosen. Before that, and in view mode, it
            // returns the value last set.
            get { return rblChoices != null ? rblChoices.SelectedValue : answer; }
            set { answer = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new Literal { Text = "<li><div class=\"question\">" + HttpUtility.HtmlEncode(Question.QuestionText) + "</div>" });
            var current = string.IsNullOrEmpty(answer) ? Question.DefaultAnswer : answer;
            if (Mode == QuestionMode.Edit)
            {
                rblChoices = new RadioButtonList { ID = "rblChoices" };
                foreach (var choice in Question.Choices)
                {
                    // Matching is by exact string; a stored answer equal to no choice leaves the
                    // list unselected.
                    rblChoices.Items.Add(new ListItem(choice) { Selected = choice == current });
                }
                Controls.Add(rblChoices);
            }
            else
            {
                Controls.Add(new Literal { Text = "<div class=\"answer\">" + HttpUtility.HtmlEncode(answer) + "</div>" });
            }
            Controls.Add(new Literal { Text = "</li>" });
        }
    }
}
