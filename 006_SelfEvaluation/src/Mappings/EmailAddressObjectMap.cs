/*
 * Links an email address object to its single field through that field's ObjectId reference, not a
 * column here, and cascades all operations to the field.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class EmailAddressObjectMap: FluentNHibernate.Mapping.SubclassMap<EmailAddressObject>
	{
		public EmailAddressObjectMap()
		{
			HasOne(x => x.Field)
				.PropertyRef(x => x.FormObject)
				.Cascade.All();

			Map(x => x.PropertiesJson).Column("PropertiesJson");
		}
	}
}
