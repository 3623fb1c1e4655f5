/*
 * Adds separator objects to the FormObjects hierarchy. Beyond the base columns they persist just
 * PropertiesJson.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class SeparatorObjectMap : FluentNHibernate.Mapping.SubclassMap<SeparatorObject>
    {
        public SeparatorObjectMap()
        {
            Map(x => x.PropertiesJson).Column("PropertiesJson");
        }
    }
}
