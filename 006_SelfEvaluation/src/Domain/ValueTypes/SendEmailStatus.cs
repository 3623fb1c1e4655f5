/*
 * Lists the outcomes of sending an email: success, missing, malformed, invalid or error.
 */
namespace SelfEvaluation.Domain.ValueTypes {
    public enum SendEmailStatus {
        Success,
        Missing,
        Malformed,
        Invalid,
        Error
    }
}
