/*
 * Lists the directions a comment can take: none, down or up.
 */
namespace SelfEvaluation.Domain.Entities {
    public enum CommentDirection {
        None,
        Down,
        Up
    }
}
