/*
 * Maps a paragraph text object that owns one field, located by that field's FormObject reference
 * and cascaded on every operation.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class ParagraphTextObjectMap : FluentNHibernate.Mapping.SubclassMap<ParagraphTextObject>
	{
		public ParagraphTextObjectMap()
		{
			HasOne(x => x.Field)
				.PropertyRef(x => x.FormObject)
				.Cascade.All();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
