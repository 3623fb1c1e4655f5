/*
 * Holds one comment on a Response by a User, with its status, direction, text, a flag for whether
 * the faculty member may see it, timestamps and its CommentRevision entries. Save and Delete run
 * no SQL.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Web;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Entities
{
    public class Comment : IEntity
    {
        public virtual int Id { get; set; }
        public virtual Response Response { get; set; }
        public virtual User User { get; set; }
        public virtual CommentStatus Status { get; set; }
        public virtual CommentDirection Direction { get; set; }
        public virtual string Text { get; set; }
        public virtual bool VisibleToFacultyMember { get; set; }
        public virtual DateTime? CreatedOn { get; set; }
        public virtual DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// Nothing here initialises Revisions, so it stays null until a caller or mapper assigns
        /// it.
        /// </summary>
        public virtual IList<CommentRevision> Revisions { get; set; }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
