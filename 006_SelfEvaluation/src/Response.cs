/*
 * Holds one user's submission for an evaluation: workflow position and task, CV data, the
 * appointment details captured with it, and lists of answers, comments, assessments and workflow
 * records. AddResponseValue attaches an answer and sets its back-reference. AuditData flattens the
 * key fields, plus each answer's own AuditData, into a Dictionary<string, object>, the same type
 * AuditEntry.Data holds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities
{
    public class Response : IEntity, IAuditable
    {
        public virtual int Id { get; set; }
        public virtual string ResponseType { get; set; } 
        public virtual string Status { get; set; } 
        public virtual string CvFileName { get; set; } 
        public virtual CvStatus CvStatus { get; set; } 
        public virtual Int32? WorkflowPosition { get; set; }
        public virtual String WorkflowTask { get; set; } 
        public virtual Boolean ShownAutoSaveMessage { get; set; } 
        public virtual string HospitalTitle { get; set; } 
        public virtual string MedicalSchoolTitle { get; set; } 
        public virtual string Department { get; set; } 
        public virtual string Division { get; set; } 
        public virtual string Subdivision { get; set; } 
        public virtual DateTime? HospitalEffectiveDate { get; set; } 
        public virtual DateTime? HospitalInactiveDate { get; set; } 
        public virtual DateTime? MedicalSchoolEffectiveDate { get; set; } 
        public virtual DateTime? MedicalSchoolInactiveDate { get; set; } 
        public virtual Int32? YearsInRank { get; set; }
        public virtual CvFile CvFile { get; set; }
        public virtual Evaluation Evaluation { get; set; }
        public virtual User User { get; set; }
        public virtual IList<ResponseValue> ResponseValues { get; set; }
        public virtual IList<Comment> Comments { get; set; }
        public virtual IList<Assessment> Assessments { get; set; }
        public virtual IList<WorkflowAction> WorkflowActions { get; set; }
        public virtual IList<WorkflowTask> WorkflowTasks { get; set; }

        /// <summary>
        /// Only ResponseValues is created here. Comments, Assessments, WorkflowActions and
        /// WorkflowTasks stay null until assigned.
        /// </summary>
        public Response()
        {
            ResponseValues = new List<ResponseValue>();
        }

        /// <summary>
        /// Evaluation and User become new stubs that carry only their Id. The Evaluation stub still
        /// gets an empty FormObjects set from its parameterless constructor. All three ids are
        /// unwrapped with .Value, so a read that yields no value throws InvalidOperationException.
        /// </summary>
        public Response(SqlDataReader reader)
        {
            Id = DBValue.ToNullableInt(reader["Id"]).Value;
            Evaluation = new Evaluation { Id = DBValue.ToNullableInt(reader["EvaluationId"]).Value };
            User = new User { Id = DBValue.ToNullableInt(reader["UserId"]).Value };
            Status = DBValue.ToNonNullString(reader["Status"]);
            CvFileName = DBValue.ToNonNullString(reader["CvFileName"]);

            ResponseValues = new List<ResponseValue>();
        }

        /// <summary>
        /// Sets responseValue.Response before adding, so the answer points back at this response.
        /// ResponseValues is a list, so adding the same value twice stores it twice.
        /// </summary>
        public virtual void AddResponseValue(ResponseValue responseValue)
        {
            responseValue.Response = this;
            ResponseValues.Add(responseValue);
        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }

        /// <summary>
        /// Reads Evaluation.Id and User.Id directly, so both must be set. For example, a response
        /// with two answers yields six keys, the last one, "ResponseValues", holding a list of two
        /// nested dictionaries.
        /// </summary>
        public virtual Dictionary<String, Object> AuditData()
        {
            Dictionary<String, Object> data = new Dictionary<string, object>();

            data.Add("Id", this.Id);
            data.Add("EvaluationId", this.Evaluation.Id);
            data.Add("UserId", this.User.Id);
            data.Add("Status", this.Status);
            data.Add("CvFileName", this.CvFileName);

            List<Dictionary<String, Object>> dataList = new List<Dictionary<String, Object>>();

            foreach (ResponseValue responseValue in ResponseValues)
            {
                dataList.Add(responseValue.AuditData());
            }

            data.Add("ResponseValues", dataList);

            return data;
        }
    }
}
