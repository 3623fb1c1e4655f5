/*
 * Carries one row of a workflow progress report. It holds nullable department, division and
 * subdivision ids, and the position and the user at that step. It also holds a user's display name
 * and employee number, the response and review types, and the primary and secondary delegates by
 * id and display name.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class WorkflowProgressReportItem : IEntity
    {
        public int? DepartmentId { get; set; }
        public int? DivisionId { get; set; }
        public int? SubdivisionId { get; set; }
        public String Position { get; set; }
        public String StepUserDisplayName { get; set; }
        public String UserDisplayName { get; set; }
        public String EmployeeNumber { get; set; }
        public String ResponseType { get; set; }
        public String ReviewType { get; set; }
        public int? PrimaryDelegateId { get; set; }
        public String PrimaryDelegateDisplayName { get; set; }
        public int? SecondaryDelegateId { get; set; }
        public String SecondaryDelegateDisplayName { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
