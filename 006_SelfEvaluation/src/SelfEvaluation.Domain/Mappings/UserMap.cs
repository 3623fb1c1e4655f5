/*
 * Maps the Users table: personal and contact fields, evaluation requirements, titles and dates as
 * columns, foreign keys for department, primary and secondary division, subdivision and delegate
 * and an alter ego, and two inverse child collections.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class UserMap : ClassMap<User>
    {
        public UserMap()
        {
            this.Table("Users");
            this.Id(x => x.Id);
            this.Map(x => x.Login);
            this.Map(x => x.Email);
            this.Map(x => x.EmployeeNumber);
            this.Map(x => x.FirstName);
            this.Map(x => x.MiddleName);
            this.Map(x => x.LastName);
            this.Map(x => x.CellNumber);
            this.Map(x => x.PersonalEmail);
            this.Map(x => x.LabName);
            this.Map(x => x.NumberOfChildren);
            this.Map(x => x.PubmedIdNumber);
            this.Map(x => x.EcommonsLogin);
            this.Map(x => x.UserType);
            this.Map(x => x.CanBeLinkedUser);
            this.Map(x => x.ReviewType);
            // Evaluation and secondary evaluation each have a required flag, a reason and an Other
            // column; all are plain mapped columns with no rule linking them at this layer.
            this.Map(x => x.EvaluationRequired);
            this.Map(x => x.EvaluationNotRequiredReason);
            this.Map(x => x.EvaluationNotRequiredOther);
            this.Map(x => x.SecondaryEvaluationRequired);
            this.Map(x => x.SecondaryEvaluationNotRequiredReason);
            this.Map(x => x.SecondaryEvaluationNotRequiredOther);
            this.Map(x => x.ExcludeFromWorkflow);
            this.Map(x => x.TorrelioRank);
            this.Map(x => x.HospitalEffectiveDate);
            this.Map(x => x.HospitalInactiveDate);
            this.Map(x => x.MedicalSchoolTitlePrefix);
            this.Map(x => x.MedicalSchoolTitle);
            this.Map(x => x.MedicalSchoolEffectiveDate);
            this.Map(x => x.MedicalSchoolInactiveDate);
            this.Map(x => x.YearsInRank);

            // Primary and secondary placements use separate column sets, so a user can point at
            // two divisions, two subdivisions and two delegates.
            this.References(x => x.Department).Column("DepartmentId");
            this.References(x => x.PrimaryDivision).Column("PrimaryDivisionId");
            this.References(x => x.PrimarySubdivision).Column("PrimarySubdivisionId");
            this.References(x => x.PrimaryDelegate).Column("PrimaryDelegateId");
            this.References(x => x.SecondaryDivision).Column("SecondaryDivisionId");
            this.References(x => x.SecondarySubdivision).Column("SecondarySubdivisionId");
            this.References(x => x.SecondaryDelegate).Column("SecondaryDelegateId");
            this.References(x => x.AlterEgo).Column("AlterEgoId");
            // Inverse with Cascade.All but no orphan delete: removing an assignment from this
            // collection neither deletes its row nor clears its UserId, so delete it explicitly.
            this.HasMany<AdministratorAssignment>(x => x.AdministratorAssignments).KeyColumn("UserId").Inverse().Cascade.All();
            // Keyed by WorkflowUserId, matching WorkflowStepMap's WorkflowUser reference rather
            // than StepUserId; the same inverse cascade rule applies.
            this.HasMany<WorkflowStep>(x => x.WorkflowSteps).KeyColumn("WorkflowUserId").Inverse().Cascade.All();
        }
    }
}
