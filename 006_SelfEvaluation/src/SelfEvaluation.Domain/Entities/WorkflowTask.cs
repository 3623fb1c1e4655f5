/*
 * Represents a task passed from one user to another about a response, with its text and nullable
 * id, creation and completion times.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class WorkflowTask : IEntity
    {
        public virtual int? Id { get; set; }
        public virtual string Task { get; set; }
        public virtual DateTime? CreatedOn { get; set; }
        public virtual DateTime? CompletedOn { get; set; }
        public virtual Response Response { get; set; }
        public virtual User FromUser { get; set; }
        public virtual User ToUser { get; set; }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
