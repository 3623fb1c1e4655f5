/*
 * Maps a text box field, adding only its PropertiesJson, stored in the shared Properties column.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class TextBoxFieldMap : FluentNHibernate.Mapping.SubclassMap<TextBoxField>
    {
        public TextBoxFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties");
        }
    }
}
