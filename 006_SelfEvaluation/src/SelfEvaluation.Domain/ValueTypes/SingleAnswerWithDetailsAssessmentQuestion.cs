/*
 * An assessment question with its text, a default answer and answer choices, shaped like the
 * single-answer question.
 */
using System.Collections.Generic;

namespace SelfEvaluation.Domain.ValueTypes
{
    public class SingleAnswerWithDetailsAssessmentQuestion : IAssessmentQuestion
    {
        public string QuestionText { get; set; }
        public string DefaultAnswer { get; set; }
        public List<string> Choices { get; set; }

        public SingleAnswerWithDetailsAssessmentQuestion()
        {
            // Gives a new question an empty, non-null Choices list.
            Choices = new List<string>();
        }
    }
}
