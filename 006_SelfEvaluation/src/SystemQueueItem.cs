/*
 * One row of the system-wide queue: department and divisions, the faculty member, the response and
 * its CV, the level, review type and status, plus view and delete flags. Save and Delete do
 * nothing.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class SystemQueueItem : IEntity
    {
        public String DepartmentName { get; set; }
        public String PrimaryDivisionName { get; set; }
        public String SecondaryDivisionName { get; set; }
        public Int32? UserId { get; set; }
        public String UserDisplayName { get; set; }
        public Int32? ResponseId { get; set; }
        public String CvFileName { get; set; }
        public CvStatus CvStatus { get; set; }
        public String Level { get; set; }
        public String ReviewType { get; set; }
        public String Status { get; set; }
        public Boolean CanView { get; set; }
        public Boolean CanDelete { get; set; }

        /// <summary>
        /// Queue strings start empty, not null, so they can be shown without null checks.
        /// DepartmentName and CvFileName are left null.
        /// </summary>
        public SystemQueueItem()
        {
            PrimaryDivisionName = String.Empty;
            SecondaryDivisionName = String.Empty;
            UserDisplayName = String.Empty;
            Level = String.Empty;
            ReviewType = String.Empty;
            Status = String.Empty;
        }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
