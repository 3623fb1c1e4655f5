/*
 * Lists the three CvStatus values: None, Pending and Available.
 */
namespace SelfEvaluation.Domain.Entities {
    public enum CvStatus {
        None,
        Pending,
        Available
    }
}
