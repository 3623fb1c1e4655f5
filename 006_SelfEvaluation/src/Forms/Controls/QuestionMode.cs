/*
 * Lists the two question modes: view and edit.
 */
namespace SelfEvaluation.Controls {
    public enum QuestionMode {
        View,
        Edit
    }
}
