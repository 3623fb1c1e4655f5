/*
 * Adds a typed Properties value to the basic form object contract.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects {
    public interface IFormObject<PropertiesType> : IFormObject {
        PropertiesType Properties { get; set; }
    }
}
