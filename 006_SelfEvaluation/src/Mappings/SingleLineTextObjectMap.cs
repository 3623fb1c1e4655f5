/*
 * Maps a single line text object to its one field through the field's FormObject reference, with
 * saves and deletes cascading.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class SingleLineTextObjectMap: FluentNHibernate.Mapping.SubclassMap<SingleLineTextObject>
	{
		public SingleLineTextObjectMap()
		{
			HasOne(x => x.Field)
				.PropertyRef(x => x.FormObject)
				.Cascade.All();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
