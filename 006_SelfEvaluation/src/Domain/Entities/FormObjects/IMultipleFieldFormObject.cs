/*
 * Gives a form object a typed list of fields alongside its typed properties.
 */
using System.Collections.Generic;

namespace SelfEvaluation.Domain.Entities.FormObjects {
    internal interface IMultipleFieldFormObject<FieldType, PropertiesType> : IFormObject<PropertiesType>, IMultipleFieldFormObject{
        IList<FieldType> Fields { get; set; }
    }
}
