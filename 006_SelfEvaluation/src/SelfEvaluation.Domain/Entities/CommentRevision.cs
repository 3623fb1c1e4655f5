/*
 * Holds one version of a comment: its text plus the response, user, status, direction and
 * faculty-visibility flag attached to it, as an IEntity with all-virtual members.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class CommentRevision : IEntity
    {
        public virtual int Id { get; set; }
        public virtual Comment Comment { get; set; }
        public virtual Response Response { get; set; }
        public virtual User User { get; set; }
        public virtual CommentStatus Status { get; set; }
        public virtual CommentDirection Direction { get; set; }
        public virtual string Text { get; set; }
        public virtual bool VisibleToFacultyMember { get; set; }
        /// <summary>
        /// Nullable, so a revision may have no recorded time.
        /// </summary>
        public virtual DateTime? Timestamp { get; set; }
        public virtual void Save(SqlCommand command)
        {
        }
        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
