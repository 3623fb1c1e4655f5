/*
 * Maps CommentRevision to the CommentRevisions table through Fluent NHibernate. Id is the key, and
 * Status and Direction go through their custom types. Text uses the StringClob type for large
 * text. Comment, Response and User are many-to-one references on CommentId, ResponseId and UserId.
 */
using NHibernate;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;
using Iesi.Collections;

namespace SelfEvaluation.Domain.Mappings
{
    public class CommentRevisionMap : ClassMap<CommentRevision>
    {
        public CommentRevisionMap()
        {
            Table("CommentRevisions");
            Id(x => x.Id);
            Map(x => x.Status).CustomType<CommentStatus>();
            Map(x => x.Direction).CustomType<CommentDirection>();
            Map(x => x.Text).CustomType("StringClob");
            Map(x => x.VisibleToFacultyMember);
            Map(x => x.Timestamp);
            References(x => x.Comment).Column("CommentId");
            References(x => x.Response).Column("ResponseId");
            References(x => x.User).Column("UserId");
        }
    }
}
