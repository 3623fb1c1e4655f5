/*
 * Describes an assessment question by its text and its default answer.
 */
namespace SelfEvaluation.Domain.ValueTypes {
    public interface IAssessmentQuestion {
        string QuestionText { get; set; }
        string DefaultAnswer { get; set; }
    }
}
