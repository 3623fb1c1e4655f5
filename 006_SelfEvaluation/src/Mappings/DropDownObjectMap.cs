/*
 * Ties a drop-down object one-to-one to the field whose FormObject points back at it, cascading
 * all operations to that field.
 */
using SelfEvaluation.Domain.Entities.FormObjects;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Mappings
{
	public class DropDownObjectMap: SubclassMap<DropDownObject>
	{
		public DropDownObjectMap()
		{
			HasOne(x => x.Field)
				.PropertyRef(x => x.FormObject)
				.Cascade.All();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
