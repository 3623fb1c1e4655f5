/*
 * Roots the form object hierarchy in one FormObjects table, using ObjectType to pick each row's
 * subclass. Each object carries a key, a position, a private flag and a link to an evaluation.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class FormObjectBaseMap: FluentNHibernate.Mapping.ClassMap<FormObjectBase>
	{
		public FormObjectBaseMap()
		{
			Table("FormObjects");

			DiscriminateSubClassesOnColumn("ObjectType");

			Id(x => x.Id);

			Map(x => x.ObjectKey);
			Map(x => x.Position);
			Map(x => x.Private);

			References(x => x.Evaluation).Column("EvaluationId");
		}
	}
}
