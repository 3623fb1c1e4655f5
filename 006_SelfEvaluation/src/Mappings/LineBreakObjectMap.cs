/*
 * Adds line break objects to the FormObjects hierarchy, with only a PropertiesJson column of their
 * own.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class LineBreakObjectMap: FluentNHibernate.Mapping.SubclassMap<LineBreakObject>
    {
        public LineBreakObjectMap()
        {
            Map(x => x.PropertiesJson).Column("PropertiesJson");
        }
    }
}
