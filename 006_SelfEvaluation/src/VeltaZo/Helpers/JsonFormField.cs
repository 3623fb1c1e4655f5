/*
 * Holds one field's data when JsonHelper parses a JsonFormObject, including its choices and its
 * size, placeholder and label properties.
 */
namespace SelfEvaluation.Helpers;
using SelfEvaluation.Domain.Entities.FormObjects;
using System.Collections.Generic;

public class JsonFormField
{
    public int Id { get; set; }
    public string FieldType { get; set; }
    public string Key { get; set; }
    public string Name { get; set; }
    public int Position { get; set; }
    public List<JsonChoice> Choices { get; set; }
    public JsonFormFieldProperties Properties { get; set; }
}
