/*
 * Maps the Evaluations table, its department and division keys and its owned set of form objects.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class EvaluationMap : ClassMap<Evaluation>
    {
        public EvaluationMap()
        {
            this.Table("Evaluations");
            this.Id(x => x.Id);
            this.Map(x => x.Year);
            this.Map(x => x.ReviewType);
            this.Map(x => x.Status);
            this.Map(x => x.LastFormScopeUniqueId);
            // Cascade.None leaves department and division rows untouched when an evaluation is
            // saved or deleted.
            this.References(x => x.Department).Cascade.None().Column("DepartmentId");
            this.References(x => x.Division).Cascade.None().Column("DivisionId");

            // Inverse, so the form-object side must set EvaluationId; removing one from the set
            // deletes its row, and the set can hold any FormObjectBase subtype.
            this.HasMany<FormObjectBase>(x => x.FormObjects).AsSet().KeyColumn("EvaluationId").Cascade.AllDeleteOrphan().Inverse();
        }
    }
}
