/*
 * Maps a table object whose many fields load eagerly with it and follow it through saves and
 * deletes. No ordering is applied.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class TableObjectMap : FluentNHibernate.Mapping.SubclassMap<TableObject>
	{
		public TableObjectMap()
		{
			HasMany(x => x.Fields)
				.Not.LazyLoad()
				.KeyColumn("ObjectId")
				.Cascade.All()
				.Inverse();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
