/*
 * Describes a form field that belongs to a form object and has an id, type, key, name, position
 * and a Clone method.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities.FormObjects {
    public interface IFormField {
        int Id { get; set; }
        FormObjectBase FormObject { get; set; }
        string FieldType { get; set; }
        string Key { get; set; }
        string Name { get; set; }
        int Position { get; set; }
        IFormField Clone();
    }
}
