/*
 * Marker interface for form objects that carry one field, adding no members to IFormObject.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public interface ISingleFieldFormObject : IFormObject
    {
    }
}
