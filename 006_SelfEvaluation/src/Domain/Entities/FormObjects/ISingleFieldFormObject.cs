/*
 * Gives a form object exactly one typed field alongside its typed properties.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects {
    internal interface ISingleFieldFormObject<FieldType, PropertiesType> : ISingleFieldFormObject, IFormObject<PropertiesType> {
        FieldType Field { get; set; }
    }
}
