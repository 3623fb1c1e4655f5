/*
 * A form object whose cells are text boxes, kept in order in Fields. Both the JSON constructor and
 * Clone rebuild that list and set each field's FormObject to the table that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class TableObject : FormObjectBase, IMultipleFieldFormObject<TextBoxField, JsonFormObjectProperties>
    {
        public virtual IList<TextBoxField> Fields { get; set; }

        public TableObject()
        {
            Fields = new List<TextBoxField>();
        }

        public TableObject(JsonFormObject json) : base(json)
        {
            Fields = new List<TextBoxField>();
            // A missing Fields list in the JSON gives an empty table instead of failing the loop.
            foreach (var jsonField in json.Fields ?? new List<JsonFormField>())
            {
                // Each JSON field must build a TextBoxField; a field of any other type makes this
                // cast throw InvalidCastException.
                var field = (TextBoxField)FormFieldBase.FromJson(jsonField);
                field.FormObject = this;
                Fields.Add(field);
            }
        }

        public override IFormObject Clone()
        {
            // The new TableObject starts with an empty Fields list, so the cloned fields are
            // appended in the original order, each re-pointed to the copy.
            var copy = CopyTo(new TableObject());
            foreach (var field in Fields)
            {
                var fieldCopy = (TextBoxField)field.Clone();
                fieldCopy.FormObject = copy;
                copy.Fields.Add(fieldCopy);
            }
            return copy;
        }
    }
}
