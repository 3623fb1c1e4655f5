/*
 * One report row for a quantifiable answer: the form object and field, the answer as a bool and as
 * a string, and response counts at subdivision, division and department level, each paired with
 * that unit's id. Save and Delete do nothing.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class QuantifiableQuestionsReportItem : IEntity
    {
        public Int32? FormObjectId { get; set; }
        public Int32? FieldId { get; set; }
        public Boolean AnswerBool { get; set; }
        public String AnswerString { get; set; }
        public Int32? SubdivisionId { get; set; }
        public Int32? SubdivisionResponseCount { get; set; }
        public Int32? DivisionId { get; set; }
        public Int32? DivisionResponseCount { get; set; }
        public Int32? DepartmentId { get; set; }
        public Int32? DepartmentResponseCount { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
