/*
 * Maps drop-down choices to the Choices table, keyed by ChoiceId. Each choice is tied through
 * FieldId to its owning field.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
	public class ChoiceMap: ClassMap<Choice>
	{
		public ChoiceMap()
		{
			Table("Choices");

			Id(x => x.Id).Column("ChoiceId");

			References(x => x.Field).Column("FieldId");
			
			Map(x => x.Text);
			Map(x => x.Position);
			Map(x => x.Active);
		}
	}
}
