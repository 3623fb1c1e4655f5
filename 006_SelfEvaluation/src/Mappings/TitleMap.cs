/*
 * Maps titles to the Titles table, each with text and a title type.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
	public class TitleMap: ClassMap<Title>
	{
		public TitleMap()
		{
			Table("Titles");

			Id(x => x.Id);

			Map(x => x.Text);
			Map(x => x.TitleType);
		}
	}
}
