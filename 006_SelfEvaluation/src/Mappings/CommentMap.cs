/*
 * Maps comments to the Comments table. Status and direction are stored through the CommentStatus
 * and CommentDirection types, text as a large string, and each comment links to a response and a
 * user.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class CommentMap : ClassMap<Comment>
    {
        public CommentMap()
        {
            Table("Comments");

            Id(x => x.Id);

            Map(x => x.Status).CustomType<CommentStatus>();
            Map(x => x.Direction).CustomType<CommentDirection>();
            Map(x => x.Text).CustomType("StringClob");
            Map(x => x.VisibleToFacultyMember);
            Map(x => x.CreatedOn);
            Map(x => x.ModifiedOn);

            References(x => x.Response).Column("ResponseId");
            References(x => x.User).Column("UserId");

            // Revisions come back newest first. Removing one from the collection deletes its row,
            // and because the link is inverse, CommentId is written from the revision's side.
            HasMany(x => x.Revisions)
                .KeyColumn("CommentId")
                .Cascade.AllDeleteOrphan()
                .Inverse()
                .OrderBy("Timestamp DESC");
        }
    }
}
