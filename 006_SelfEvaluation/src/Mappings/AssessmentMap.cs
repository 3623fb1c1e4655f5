/*
 * Maps each assessment to a row in the Assessments table. A row holds three answer columns,
 * creation and modification times, and many-to-one links through ResponseId and UserId to a
 * response and a user.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
	public class AssessmentMap: ClassMap<Assessment>
	{
        public AssessmentMap()
        {
            Table("Assessments");

            Id(x => x.Id);

            Map(x => x.AnswerToQuestion01);
            Map(x => x.AnswerToQuestion02);
            Map(x => x.AnswerToQuestion03);
            Map(x => x.CreatedOn);
            Map(x => x.ModifiedOn);

            References(x => x.Response).Column("ResponseId");
            References(x => x.User).Column("UserId");
        }
	}
}
