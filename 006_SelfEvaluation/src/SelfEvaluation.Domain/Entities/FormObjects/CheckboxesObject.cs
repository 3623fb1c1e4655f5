/*
 * Form object holding a list of checkbox fields; each field is built from its JSON or cloned, and
 * given this object as its FormObject.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class CheckboxesObject : FormObjectBase, IMultipleFieldFormObject<CheckboxField, JsonFormObjectProperties>
    {
        public virtual IList<CheckboxField> Fields { get; set; }

        public CheckboxesObject()
        {
            Fields = new List<CheckboxField>();
        }

        public CheckboxesObject(JsonFormObject json) : base(json)
        {
            Fields = new List<CheckboxField>();
            // Missing field JSON leaves the list empty.
            foreach (var jsonField in json.Fields ?? new List<JsonFormField>())
            {
                // FromJson picks the class by fieldType, so a fieldType naming any other class
                // throws InvalidCastException here.
                var field = (CheckboxField)FormFieldBase.FromJson(jsonField);
                field.FormObject = this;
                Fields.Add(field);
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new CheckboxesObject());
            foreach (var field in Fields)
            {
                var fieldCopy = (CheckboxField)field.Clone();
                // The clone's fields point at the copy, not the original.
                fieldCopy.FormObject = copy;
                copy.Fields.Add(fieldCopy);
            }
            return copy;
        }
    }
}
