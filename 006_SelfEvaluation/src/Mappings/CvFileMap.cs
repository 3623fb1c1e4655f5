/*
 * Stores an uploaded CV for a response in CvFiles as a one-to-one row that shares the response's
 * key. The row holds file metadata, optional binary data and timestamps.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class CvFileMap : ClassMap<CvFile>
    {
        public CvFileMap()
        {
            Table("CvFiles");

            // The key is copied from Response on save, so Response must be set first. Constrained
            // makes the row depend on an existing response.
            Id(x => x.ResponseId).GeneratedBy.Foreign("Response");

            HasOne(x => x.Response)
                .Constrained()
                .ForeignKey("ResponseId");

            Map(x => x.Filename);
            Map(x => x.Extension);
            Map(x => x.Type);
            Map(x => x.Size);

            Map(x => x.Data)
                .CustomType("BinaryBlob")
                .Length(int.MaxValue)
                .Nullable();

            Map(x => x.CreatedAt);
            Map(x => x.UpdatedAt);
        }
    }
}
