/*
 * Target type that FormObjectHelper.DeserializeFromJson fills from JSON and passes to the chosen
 * form object's constructor; it carries both a single Field and a Fields list.
 */
namespace SelfEvaluation.Helpers;
using SelfEvaluation.Domain.Entities.FormObjects;
using System.Collections.Generic;

public class JsonFormObject
{
    public int Id { get; set; }
    public string ObjectType { get; set; }
    public string ObjectKey { get; set; }
    public int Position { get; set; }
    public bool Private { get; set; }
    public JsonFormField Field { get; set; }
    public List<JsonFormField> Fields { get; set; }
    public JsonFormObjectProperties Properties { get; set; }
}
