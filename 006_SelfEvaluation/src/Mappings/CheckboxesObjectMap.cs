/*
 * Adds checkboxes objects to the FormObjects hierarchy. Their fields load eagerly in ascending
 * Position order and are saved and deleted together with the object.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class CheckboxesObjectMap: FluentNHibernate.Mapping.SubclassMap<CheckboxesObject>
	{
		public CheckboxesObjectMap()
		{
			HasMany(x => x.Fields)
				.Not.LazyLoad()
                .OrderBy("`Position`")
				.KeyColumn("ObjectId")
				.Cascade.All()
				.Inverse();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
