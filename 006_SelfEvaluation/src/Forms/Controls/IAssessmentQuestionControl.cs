/*
 * Requires a control to expose its answer as a readable and writable string.
 */
using System.Web;

namespace SelfEvaluation.Controls {
    interface IAssessmentQuestionControl {
        string Answer { get; set; }
    }
}
