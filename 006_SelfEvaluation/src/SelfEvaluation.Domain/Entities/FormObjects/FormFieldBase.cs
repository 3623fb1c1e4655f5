/*
 * Base for form fields, whose properties live either as a parsed object or as raw JSON from
 * storage: the JSON is parsed on first read, writing PropertiesJson drops the parsed copy, and
 * reading it serializes the parsed copy when one exists. FieldType records the concrete class
 * name, which FromJson turns back into that class. CopyTo copies everything except Id and
 * FormObject, passing properties through JSON so the copy owns its own object.
 */
using System;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public abstract class FormFieldBase : IEntity, IFormField
    {
        private JsonFormFieldProperties properties;
        private string propertiesJson;

        public virtual int Id { get; set; }
        public virtual string FieldType { get; set; }
        public virtual string Key { get; set; }
        public virtual string Name { get; set; }
        public virtual int Position { get; set; }

        [JsonIgnore]
        public virtual FormObjectBase FormObject { get; set; }

        public virtual JsonFormFieldProperties Properties
        {
            get
            {
                if (properties == null)
                {
                    // With no stored JSON a blank properties object is created and kept.
                    properties = string.IsNullOrEmpty(propertiesJson)
                        ? new JsonFormFieldProperties()
                        : JsonHelper.Deserialize<JsonFormFieldProperties>(propertiesJson);
                }
                return properties;
            }
            set { properties = value; }
        }

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            // Once parsed, the live object wins, so edits made through Properties are what get
            // serialized.
            get { return properties != null ? JsonHelper.Serialize(properties) : propertiesJson; }
            set { propertiesJson = value; properties = null; }
        }

        protected FormFieldBase()
        {
            // E.g. a DropDownField gets FieldType "DropDownField".
            FieldType = GetType().Name;
        }

        protected FormFieldBase(JsonFormField json) : this()
        {
            Id = json.Id;
            Key = json.Key;
            Name = json.Name;
            Position = json.Position;
            if (json.Properties != null)
            {
                // JSON without properties keeps the default, parsed lazily.
                Properties = json.Properties;
            }
        }

        // the field class named by the json's fieldType
        public static FormFieldBase FromJson(JsonFormField json)
        {
            // E.g. fieldType "DropDownField" loads that class from this namespace and calls its
            // JsonFormField constructor; an unknown name gives a null type and CreateInstance
            // throws.
            var type = typeof(FormFieldBase).Assembly.GetType(typeof(FormFieldBase).Namespace + "." + json.FieldType);
            return (FormFieldBase)Activator.CreateInstance(type, json);
        }

        public abstract string FormBuilderMarkup();

        public abstract IFormField Clone();

        protected virtual T CopyTo<T>(T copy) where T : FormFieldBase
        {
            copy.Key = Key;
            copy.Name = Name;
            copy.Position = Position;
            copy.PropertiesJson = PropertiesJson;
            return copy;
        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
