/*
 * Form object pairing a checkbox with a text area in one list of mixed field types, found again by
 * their Key values "checkbox" and "textarea". Fields are built from JSON through FromJson or
 * deep-cloned, each pointing back to its owner.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class CheckedParagraphObject : FormObjectBase, IMultipleFieldFormObject<FormFieldBase, JsonFormObjectProperties>
    {
        public virtual IList<FormFieldBase> Fields { get; set; }

        public virtual CheckboxField Checkbox
        {
            // Null when no checkbox field carries that key; a checkbox under another key is
            // ignored.
            get { return Fields.OfType<CheckboxField>().FirstOrDefault(x => x.Key == "checkbox"); }
        }

        public virtual TextAreaField TextArea
        {
            get { return Fields.OfType<TextAreaField>().FirstOrDefault(x => x.Key == "textarea"); }
        }

        public CheckedParagraphObject()
        {
            Fields = new List<FormFieldBase>();
        }

        public CheckedParagraphObject(JsonFormObject json) : base(json)
        {
            Fields = new List<FormFieldBase>();
            // Missing field JSON gives an empty list, so both accessors then return null.
            foreach (var jsonField in json.Fields ?? new List<JsonFormField>())
            {
                var field = (FormFieldBase)FormFieldBase.FromJson(jsonField);
                field.FormObject = this;
                Fields.Add(field);
            }
        }

        public override IFormObject Clone()
        {
            var copy = CopyTo(new CheckedParagraphObject());
            foreach (var field in Fields)
            {
                var fieldCopy = (FormFieldBase)field.Clone();
                // Each cloned field is reparented to the copy.
                fieldCopy.FormObject = copy;
                copy.Fields.Add(fieldCopy);
            }
            return copy;
        }
    }
}
