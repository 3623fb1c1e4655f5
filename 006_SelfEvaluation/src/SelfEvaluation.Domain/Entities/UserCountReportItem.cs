/*
 * Carries one row of a user count report: nullable department, division and subdivision ids, with
 * a user type and a display name.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class UserCountReportItem : IEntity
    {
        public int? DepartmentId { get; set; }
        public int? DivisionId { get; set; }
        public int? SubdivisionId { get; set; }
        public String UserType { get; set; }
        public String UserDisplayName { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
