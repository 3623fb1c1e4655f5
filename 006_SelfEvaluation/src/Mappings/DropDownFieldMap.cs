/*
 * Maps a drop-down field, storing its settings in Properties. The field owns its choices, which
 * are saved with it and deleted when removed.
 */
using SelfEvaluation.Domain.Entities.FormObjects;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Mappings
{
	public class DropDownFieldMap: SubclassMap<DropDownField>
	{
		public DropDownFieldMap()
		{
			Map(x => x.PropertiesJson).Column("Properties");

			HasMany(x => x.Choices)
				.KeyColumn("FieldId")
				.Cascade.AllDeleteOrphan()
				.Inverse();
		}
	}
}
