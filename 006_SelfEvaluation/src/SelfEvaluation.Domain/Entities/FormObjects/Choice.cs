/*
 * One option of a drop-down field: its text, order, active flag, and a link back to its field.
 */
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class Choice : IEntity
    {
        public virtual int Id { get; set; }

        /// <summary>
        /// Skipped in JSON so serializing a field's choices does not walk back into the field.
        /// </summary>
        [JsonIgnore]
        public virtual FormFieldBase Field { get; set; }

        public virtual string Text { get; set; }
        public virtual int Position { get; set; }
        public virtual bool Active { get; set; }

        public Choice()
        {
        }

        public Choice(JsonChoice json)
        {
            // Unlike DropDownField.Clone, this keeps the Id given in the JSON.
            Id = json.Id;
            Text = json.Text;
            Position = json.Position;
            Active = json.Active;
        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
