/*
 * Roots the form field hierarchy in one FormFields table, where the FieldType column tells each
 * row's subclass.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class FormFieldBaseMap: FluentNHibernate.Mapping.ClassMap<FormFieldBase>
	{
		public FormFieldBaseMap()
		{
			Table("FormFields");

			DiscriminateSubClassesOnColumn("FieldType");

			Id(x => x.Id).Column("FieldId");

			Map(x => x.Key).Column("[Key]");
			Map(x => x.Name);
			Map(x => x.Position);

			// ObjectId is the column the object maps use to find their fields.
			References(x => x.FormObject).Column("ObjectId");
		}
	}
}
