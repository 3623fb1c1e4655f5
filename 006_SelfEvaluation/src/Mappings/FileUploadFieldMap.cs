/*
 * Maps a file upload field, keeping its PropertiesJson in the Properties column of FormFields.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class FileUploadFieldMap : FluentNHibernate.Mapping.SubclassMap<FileUploadField>
    {
        public FileUploadFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties");
        }
    }
}
