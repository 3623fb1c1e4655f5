/*
 * Maps a text area field's PropertiesJson to the Properties column of FormFields.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class TextAreaFieldMap : FluentNHibernate.Mapping.SubclassMap<TextAreaField>
	{
		public TextAreaFieldMap()
		{
			Map(x => x.PropertiesJson).Column("Properties");
		}
	}
}
