/*
 * Stores a file attached to one response value in ResponseAttachments, sharing that value's key.
 * The row holds file metadata, nullable binary data and timestamps.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class ResponseAttachmentMap : ClassMap<ResponseAttachment>
    {
        public ResponseAttachmentMap()
        {
            Table("ResponseAttachments");

            // The id is taken from ResponseValue on save, so that link must be set first.
            // Constrained ties the row to an existing value.
            Id(x => x.ResponseValueId).GeneratedBy.Foreign("ResponseValue");

            HasOne(x => x.ResponseValue)
                .Constrained()
                .ForeignKey("ResponseValueId");

            Map(x => x.Filename);
            Map(x => x.Extension);
            Map(x => x.Type);
            Map(x => x.Size);

            // A BinaryBlob with maximum length allows large files to be stored. A null value
            // leaves the row without content.
            Map(x => x.Data)
                .CustomType("BinaryBlob")
                .Length(int.MaxValue)
                .Nullable();

            Map(x => x.CreatedAt);
            Map(x => x.UpdatedAt);
        }
    }
}
