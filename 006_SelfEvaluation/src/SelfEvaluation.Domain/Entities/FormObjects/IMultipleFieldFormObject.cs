/*
 * Marker interface for form objects that carry several fields, adding no members to IFormObject.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public interface IMultipleFieldFormObject : IFormObject
    {
    }
}
