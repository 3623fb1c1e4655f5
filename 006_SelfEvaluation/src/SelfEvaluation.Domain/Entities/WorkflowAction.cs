/*
 * Records one action in a response's workflow: the action text, an optional timestamp, the
 * response, the user who acted and the user acted upon.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class WorkflowAction : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Action { get; set; }
        public virtual DateTime? Timestamp { get; set; }
        public virtual Response Response { get; set; }
        public virtual User ActingUser { get; set; }
        public virtual User TargetUser { get; set; }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
