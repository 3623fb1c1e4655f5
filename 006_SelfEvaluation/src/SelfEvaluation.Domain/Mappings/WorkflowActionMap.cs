/*
 * Maps the WorkflowActions table: an action and timestamp recorded against a response, with the
 * acting and target users held in separate foreign keys ActingUserId and TargetUserId.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class WorkflowActionMap : ClassMap<WorkflowAction>
    {
        public WorkflowActionMap()
        {
            this.Table("WorkflowActions");
            this.Id(x => x.Id);
            this.Map(x => x.Action);
            this.Map(x => x.Timestamp);
            this.References(x => x.Response).Column("ResponseId");
            this.References(x => x.ActingUser).Column("ActingUserId");
            this.References(x => x.TargetUser).Column("TargetUserId");
        }
    }
}
