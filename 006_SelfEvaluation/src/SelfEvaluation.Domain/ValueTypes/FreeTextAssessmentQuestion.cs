/*
 * An assessment question that holds only its question text and a default answer.
 */
namespace SelfEvaluation.Domain.ValueTypes
{
    public class FreeTextAssessmentQuestion : IAssessmentQuestion
    {
        public string QuestionText { get; set; }
        public string DefaultAnswer { get; set; }
    }
}
