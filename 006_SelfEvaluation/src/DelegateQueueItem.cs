/*
 * Represents one row in a delegate's work queue: the faculty member and both delegates, the
 * response and its CV, the level, review type and status, and flags for which actions are offered.
 * Save and Delete leave the command untouched.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class DelegateQueueItem : IEntity
    {
        public Int32? UserId { get; set; }
        public String UserDisplayName { get; set; }
        public String PrimaryDelegateDisplayName { get; set; }
        public String SecondaryDelegateDisplayName { get; set; }
        public Int32? ResponseId { get; set; }
        public String ResponseType { get; set; }
        public String CvFileName { get; set; }
        public CvStatus CvStatus { get; set; }
        public String Level { get; set; }
        public String ReviewType { get; set; }
        public String Status { get; set; }
        public Boolean CanView { get; set; }
        public Boolean CanMoveToNext { get; set; }
        public Boolean CanMoveToPrevious { get; set; }
        public Boolean CanRecall { get; set; }

        /// <summary>
        /// Display strings start empty rather than null, so they can be rendered or compared
        /// without null checks. CvFileName and ResponseType are not set here and stay null.
        /// </summary>
        public DelegateQueueItem()
        {
            UserDisplayName = String.Empty;
            PrimaryDelegateDisplayName = String.Empty;
            SecondaryDelegateDisplayName = String.Empty;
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
