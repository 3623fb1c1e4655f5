/*
 * Maps a file upload object with one field, found through the field's FormObject reference. Saving
 * or deleting the object cascades to that field.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class FileUploadObjectMap : FluentNHibernate.Mapping.SubclassMap<FileUploadObject>
    {
        public FileUploadObjectMap()
        {
            HasOne(x => x.Field)
                .PropertyRef(x => x.FormObject)
                .Cascade.All();

            Map(x => x.PropertiesJson).Column("PropertiesJson");
        }
    }
}
