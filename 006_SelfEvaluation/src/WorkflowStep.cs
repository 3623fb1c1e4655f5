/*
 * Places a step user at a numbered position in a workflow user's workflow of a given type. Save
 * and Delete do nothing.
 */
using Microsoft.Data.SqlClient;
using System.Web;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Entities
{
    public class WorkflowStep : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string WorkflowType { get; set; }
        public virtual User WorkflowUser { get; set; }
        public virtual User StepUser { get; set; }
        public virtual int Position { get; set; }

        /// <summary>
        /// WorkflowType defaults to "Primary", so a new step counts as primary unless a caller
        /// changes it.
        /// </summary>
        public WorkflowStep()
        {
            WorkflowType = "Primary";
        }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
