/*
 * Stores a checkbox field's PropertiesJson in the Properties column of the shared FormFields
 * table.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class CheckboxFieldMap: FluentNHibernate.Mapping.SubclassMap<CheckboxField>
    {
        public CheckboxFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties");
        }
    }
}
