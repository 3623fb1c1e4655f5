/*
 * Maps the Responses table: a Response carries its workflow state, titles, dates and organization
 * names as plain columns, references its evaluation and user, and owns its CV file and five child
 * collections keyed by ResponseId.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class ResponseMap : ClassMap<Response>
    {
        public ResponseMap()
        {
            this.Table("Responses");
            this.Id(x => x.Id);
            this.Map(x => x.ResponseType);
            this.Map(x => x.Status);
            this.Map(x => x.CvFileName);
            this.Map(x => x.CvStatus);
            this.Map(x => x.WorkflowPosition);
            this.Map(x => x.WorkflowTask);
            this.Map(x => x.ShownAutoSaveMessage);
            this.Map(x => x.HospitalTitle);
            this.Map(x => x.MedicalSchoolTitle);
            // Department, Division and Subdivision are plain columns on the Responses row here,
            // not foreign keys as in UserMap.
            this.Map(x => x.Department);
            this.Map(x => x.Division);
            this.Map(x => x.Subdivision);
            this.Map(x => x.HospitalEffectiveDate);
            this.Map(x => x.HospitalInactiveDate);
            this.Map(x => x.MedicalSchoolEffectiveDate);
            this.Map(x => x.MedicalSchoolInactiveDate);
            this.Map(x => x.YearsInRank);

            // One-to-one, loaded lazily, with saves and deletes cascading to the CV file.
            this.HasOne(x => x.CvFile).Cascade.All().LazyLoad();

            this.References(x => x.Evaluation).Column("EvaluationId");

            this.References(x => x.User).Column("UserId");

            // Each collection is inverse, so the child's own reference writes ResponseId, and
            // AllDeleteOrphan deletes any child removed from its collection.
            this.HasMany<ResponseValue>(x => x.ResponseValues).KeyColumn("ResponseId").Inverse().Cascade.AllDeleteOrphan();
            this.HasMany<Comment>(x => x.Comments).KeyColumn("ResponseId").Inverse().Cascade.AllDeleteOrphan();
            this.HasMany<Assessment>(x => x.Assessments).KeyColumn("ResponseId").Inverse().Cascade.AllDeleteOrphan();
            this.HasMany<WorkflowAction>(x => x.WorkflowActions).KeyColumn("ResponseId").Inverse().Cascade.AllDeleteOrphan();
            this.HasMany<WorkflowTask>(x => x.WorkflowTasks).KeyColumn("ResponseId").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
