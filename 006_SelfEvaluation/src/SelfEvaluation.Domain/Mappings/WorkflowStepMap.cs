/*
 * Maps the WorkflowSteps table: each row gives a workflow type and position for a WorkflowUser and
 * names a StepUser; UserMap's WorkflowSteps collection is keyed on WorkflowUserId.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class WorkflowStepMap : ClassMap<WorkflowStep>
    {
        public WorkflowStepMap()
        {
            this.Table("WorkflowSteps");
            this.Id(x => x.Id);
            this.Map(x => x.WorkflowType);
            this.Map(x => x.Position);
            this.References(x => x.WorkflowUser).Column("WorkflowUserId");
            this.References(x => x.StepUser).Column("StepUserId");
        }
    }
}
