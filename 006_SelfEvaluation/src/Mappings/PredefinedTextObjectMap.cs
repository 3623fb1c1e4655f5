/*
 * Maps predefined text objects, which add no fields or links, only their PropertiesJson settings.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class PredefinedTextObjectMap: FluentNHibernate.Mapping.SubclassMap<PredefinedTextObject>
    {
        public PredefinedTextObjectMap()
        {
            Map(x => x.PropertiesJson).Column("PropertiesJson");
        }
    }
}
