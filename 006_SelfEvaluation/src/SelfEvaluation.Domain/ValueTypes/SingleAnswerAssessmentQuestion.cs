/*
 * An assessment question with its text, a default answer and a list of choices for a single
 * answer.
 */
using System.Collections.Generic;

namespace SelfEvaluation.Domain.ValueTypes
{
    public class SingleAnswerAssessmentQuestion : IAssessmentQuestion
    {
        public string QuestionText { get; set; }
        public string DefaultAnswer { get; set; }
        public List<string> Choices { get; set; }

        public SingleAnswerAssessmentQuestion()
        {
            // Gives a new question an empty, non-null Choices list.
            Choices = new List<string>();
        }
    }
}
