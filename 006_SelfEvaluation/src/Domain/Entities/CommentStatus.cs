/*
 * Lists the states a comment can be in: none, saved or submitted.
 */
namespace SelfEvaluation.Domain.Entities {
    public enum CommentStatus {
        None,
        Saved,
        Submitted
    }
}
