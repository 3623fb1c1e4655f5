/*
 * Stores one answer to one field of a form object within a response, with typed slots for bool,
 * int, choice, string, date and file values. AuditData reports the ids of its related objects and
 * its scalar values, and Response.AuditData nests that result under its own entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Entities
{
    public class ResponseValue : IEntity, IAuditable
    {
        public virtual int Id { get; set; }
        public virtual Response Response { get; set; }
        public virtual FormFieldBase Field { get; set; }
        public virtual FormObjectBase Object { get; set; }
        public virtual Evaluation Evaluation { get; set; }
        public virtual bool? BoolValue { get; set; }
        public virtual int? IntValue { get; set; }
        public virtual Choice Choice { get; set; }
        public virtual string StringValue { get; set; }
        public virtual DateTime? DateTimeValue { get; set; }
        public virtual ResponseAttachment FileValue { get; set; }

        public ResponseValue()
        {

        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }

        /// <summary>
        /// Dereferences Response, Field, Object and Evaluation, so each must be set. Choice and
        /// FileValue are left out, and empty value slots appear as null entries. For example, a
        /// text answer gives "IntValue", "BoolValue" and "DateTimeValue" null values.
        /// </summary>
        public virtual Dictionary<String, Object> AuditData()
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();

            data.Add("Id", this.Id);
            data.Add("ResponseId", this.Response.Id);
            data.Add("FieldId", this.Field.Id);
            data.Add("FormObjectId", this.Object.Id);
            data.Add("EvaluationId", this.Evaluation.Id);
            data.Add("IntValue", this.IntValue);
            data.Add("StringValue", this.StringValue);
            data.Add("BoolValue", this.BoolValue);
            data.Add("DateTimeValue", this.DateTimeValue);

            return data;
        }
    }
}
