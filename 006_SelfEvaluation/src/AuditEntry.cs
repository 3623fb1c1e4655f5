/*
 * Records one audited action by a user, with a timestamp and a free-form data dictionary, and
 * writes itself to the AuditEntries table through a caller-supplied SqlCommand. Save chooses
 * UPDATE or INSERT by whether Id is set, binds every parameter, serializes Data to camel-cased
 * indented JSON and stores the scalar result back into Id. Delete removes the row whose key
 * matches Id.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities
{
    public class AuditEntry : IEntity
    {
        public Int32? Id { get; set; }
        public User User { get; set; }
        public String Action { get; set; }
        public DateTime? Timestamp { get; set; }
        public Dictionary<string, object> Data { get; set; }

        public AuditEntry()
        {

        }

        public void Save(SqlCommand command)
        {
            StringBuilder queryString = new StringBuilder();

            // A null Id means the entry has not been stored yet, so it is inserted and
            // SCOPE_IDENTITY returns the new key. The UPDATE branch selects the existing Id back,
            // so both paths can feed the same ExecuteScalar call.
            if (Id.HasValue)
            {
                queryString.Append("UPDATE ");
                queryString.Append("    [priraria].AuditEntries ");
                queryString.Append("SET ");
                queryString.Append("    UserId = @userId, Action = @action, ");
                queryString.Append("    Timestamp = @timestamp, Data = @data ");
                queryString.Append("WHERE ");
                queryString.Append("    Id = @auditEntryId ");
                queryString.Append("SELECT @auditEntryId ");
            }
            else
            {
                queryString.Append("INSERT INTO ");
                queryString.Append("    [priraria].AuditEntries (UserId, Action, Timestamp, Data) ");
                queryString.Append("VALUES ");
                queryString.Append("    (@userId, @action, @timestamp, @data) ");
                queryString.Append("SELECT SCOPE_IDENTITY() ");
            }

            // @auditEntryId is bound on both branches, although the INSERT text never references
            // it.
            command.Parameters.Add("@auditEntryId", System.Data.SqlDbType.Int).Value = DBValue.FromNullableInt(Id);
            // A missing User stores NULL in UserId instead of throwing.
            command.Parameters.Add("@userId", System.Data.SqlDbType.Int).Value = (User != null) ? DBValue.FromNullableInt(User.Id) : DBNull.Value;
            command.Parameters.Add("@action", System.Data.SqlDbType.NVarChar, 50).Value = DBValue.FromString(Action);
            command.Parameters.Add("@timestamp", System.Data.SqlDbType.DateTime).Value = DBValue.FromNullableDateTime(Timestamp);
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            // The camel-case resolver also rewrites dictionary keys. For example, a key of
            // "EvaluationId" is stored as "evaluationId".
            command.Parameters.Add("@data", System.Data.SqlDbType.Text).Value = JsonConvert.SerializeObject(Data, Formatting.Indented, jsonSettings);

            command.CommandText = queryString.ToString();
            // After an insert, the key returned by SCOPE_IDENTITY is converted to int and kept in
            // Id. A second Save on the same object therefore takes the UPDATE path.
            Id = Convert.ToInt32(command.ExecuteScalar());
        }

        public void Delete(SqlCommand command)
        {
            StringBuilder queryString = new StringBuilder();

            queryString.Append("DELETE FROM ");
            queryString.Append("    AuditEntries ");
            queryString.Append("WHERE ");
            queryString.Append("    Id = @auditEntryId ");

            command.CommandText = queryString.ToString();

            command.Parameters.Add("@auditEntryId", System.Data.SqlDbType.Int).Value = DBValue.FromNullableInt(Id);
            command.ExecuteNonQuery();
        }
    }
}
