/*
 * One row of a faculty member's own queue: the response and its CV, the evaluation and its year,
 * level and status, the workflow actions recorded on it, and flags for view, edit and recall. Save
 * and Delete leave the command untouched.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
namespace SelfEvaluation.Domain.Entities
{
    public class FacultyQueueItem : IEntity
    {
        public Int32? ResponseId { get; set; }
        public String ResponseType { get; set; }
        public String CvFileName { get; set; }
        public CvStatus CvStatus { get; set; }
        public Int32? EvaluationId { get; set; }
        public Int32? EvaluationYear { get; set; }
        public String Level { get; set; }
        public String Status { get; set; }
        /// <summary>
        /// Actions is not initialised, so it is null until assigned.
        /// </summary>
        public List<WorkflowAction> Actions { get; set; }
        public Boolean CanView { get; set; }
        public Boolean CanEdit { get; set; }
        public Boolean CanRecall { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
