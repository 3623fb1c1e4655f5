/*
 * Flat row for listing evaluations: id, year, department name, status, and flags telling the view
 * whether edit, delete and copy are allowed. Save and Delete do nothing.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class EvaluationListItem : IEntity
    {
        public Int32? EvaluationId { get; set; }
        public Int32? EvaluationYear { get; set; }
        public String DepartmentName { get; set; }
        public String Status { get; set; }
        public Boolean CanEdit { get; set; }
        public Boolean CanDelete { get; set; }
        public Boolean CanCopy { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
