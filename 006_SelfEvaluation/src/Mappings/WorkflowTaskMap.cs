/*
 * Records workflow tasks for a response in WorkflowTasks. Each task has creation and completion
 * times and references to the sending and receiving users.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class WorkflowTaskMap : ClassMap<WorkflowTask>
    {
        public WorkflowTaskMap()
        {
            Table("WorkflowTasks");

            // Native lets the database choose how ids are generated.
            Id(x => x.Id).GeneratedBy.Native();

            Map(x => x.Task);
            Map(x => x.CreatedOn);
            Map(x => x.CompletedOn);

            References(x => x.Response).Column("ResponseId");
            References(x => x.FromUser).Column("FromUserId");
            References(x => x.ToUser).Column("ToUserId");
        }
    }
}
