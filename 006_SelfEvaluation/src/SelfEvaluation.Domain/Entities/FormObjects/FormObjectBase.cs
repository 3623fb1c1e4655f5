/*
 * Base for form objects, with the same two-form properties scheme as fields: raw JSON is parsed on
 * first read, a parsed object is serialized back when present, and a new JSON string drops the
 * parsed copy. ObjectType holds the concrete class name. CopyTo copies everything except Id, keeps
 * the same Evaluation and hands over properties as JSON, so the copy gets its own object.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public abstract class FormObjectBase : IEntity, IFormObject<JsonFormObjectProperties>
    {
        private JsonFormObjectProperties properties;
        private string propertiesJson;

        public virtual int Id { get; set; }
        public virtual string ObjectType { get; set; }
        public virtual string ObjectKey { get; set; }
        public virtual int Position { get; set; }
        public virtual bool Private { get; set; }

        [JsonIgnore]
        public virtual Evaluation Evaluation { get; set; }

        public virtual JsonFormObjectProperties Properties
        {
            get
            {
                if (properties == null)
                {
                    // With no stored JSON, LabelFormatting and Columns start empty rather than
                    // null.
                    properties = string.IsNullOrEmpty(propertiesJson)
                        ? new JsonFormObjectProperties { LabelFormatting = new FormObjectLabelFormatting(), Columns = new List<TableObjectColumn>() }
                        : JsonHelper.Deserialize<JsonFormObjectProperties>(propertiesJson);
                }
                return properties;
            }
            set { properties = value; }
        }

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            // Once Properties has been read or set, its current state is what gets serialized.
            get { return properties != null ? JsonHelper.Serialize(properties) : propertiesJson; }
            set { propertiesJson = value; properties = null; }
        }

        protected FormObjectBase()
        {
            // E.g. a DropDownObject records "DropDownObject".
            ObjectType = GetType().Name;
        }

        protected FormObjectBase(JsonFormObject json) : this()
        {
            Id = json.Id;
            ObjectKey = json.ObjectKey;
            Position = json.Position;
            Private = json.Private;
            // Properties from JSON replace the default only when present.
            if (json.Properties != null)
            {
                Properties = json.Properties;
            }
        }

        public abstract IFormObject Clone();

        protected virtual T CopyTo<T>(T copy) where T : FormObjectBase
        {
            copy.ObjectKey = ObjectKey;
            copy.Position = Position;
            copy.Private = Private;
            // The copy shares the original's Evaluation, not a copy of it.
            copy.Evaluation = Evaluation;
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
