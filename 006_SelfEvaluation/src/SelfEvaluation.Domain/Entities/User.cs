/*
 * Describes a person of the evaluation system: identity and contact data, hospital and
 * medical-school appointment, evaluation requirements, organisational placement, delegates and an
 * alter ego. Derived properties build display text. Aliases resolves the users a faculty
 * administrator acts for by querying UserRepository on every read, and AliasOrSelf and the queue
 * pages that use it inherit that query. HasDepartmentLevelPurview decides from UserType and a
 * given list of assignments whether the user's reach covers a whole department. UserType is
 * compared with fixed strings such as "Faculty Administrator", so stored values must match them
 * exactly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Domain.Entities
{
    public class User : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Login { get; set; }
        public virtual string Email { get; set; }
        public virtual string EmployeeNumber { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string CellNumber { get; set; }
        public virtual string PersonalEmail { get; set; }
        public virtual string LabName { get; set; }
        public virtual int? NumberOfChildren { get; set; }
        public virtual string PubmedIdNumber { get; set; }
        public virtual string EcommonsLogin { get; set; }
        public virtual string UserType { get; set; }
        public virtual bool CanBeLinkedUser { get; set; }
        public virtual string ReviewType { get; set; }
        public virtual string EvaluationRequired { get; set; }
        public virtual string EvaluationNotRequiredReason { get; set; }
        public virtual string EvaluationNotRequiredOther { get; set; }
        public virtual string SecondaryEvaluationRequired { get; set; }
        public virtual string SecondaryEvaluationNotRequiredReason { get; set; }
        public virtual string SecondaryEvaluationNotRequiredOther { get; set; }
        public virtual bool ExcludeFromWorkflow { get; set; }
        public virtual string TorrelioRank { get; set; }
        public virtual DateTime? HospitalEffectiveDate { get; set; }
        public virtual DateTime? HospitalInactiveDate { get; set; }
        public virtual string MedicalSchoolTitlePrefix { get; set; }
        public virtual string MedicalSchoolTitle { get; set; }
        public virtual DateTime? MedicalSchoolEffectiveDate { get; set; }
        public virtual DateTime? MedicalSchoolInactiveDate { get; set; }
        public virtual int? YearsInRank { get; set; }

        public virtual Department Department { get; set; }
        public virtual Division PrimaryDivision { get; set; }
        public virtual Subdivision PrimarySubdivision { get; set; }
        public virtual User PrimaryDelegate { get; set; }
        public virtual Division SecondaryDivision { get; set; }
        public virtual Subdivision SecondarySubdivision { get; set; }
        public virtual User SecondaryDelegate { get; set; }
        public virtual User AlterEgo { get; set; }
        public virtual IList<AdministratorAssignment> AdministratorAssignments { get; set; }
        public virtual IList<WorkflowStep> WorkflowSteps { get; set; }

        // the hospital rank: the column is TorrelioRank in the mapping, HmsRank in the older queries
        public virtual string HmsRank
        {
            get { return TorrelioRank; }
            set { TorrelioRank = value; }
        }

        public virtual string DisplayName
        {
            // Joins first and last name and trims, so a missing part leaves no stray space:
            // FirstName "Ann" and LastName null give "Ann"; both null give an empty string.
            get { return (FirstName + " " + LastName).Trim(); }
        }

        public virtual string FullMedicalSchoolTitle
        {
            // With no prefix the bare title is returned, null included; otherwise prefix
            // "Assistant" and title "Professor" give "Assistant Professor", and a null title gives
            // just the trimmed prefix.
            get { return string.IsNullOrEmpty(MedicalSchoolTitlePrefix) ? MedicalSchoolTitle : (MedicalSchoolTitlePrefix + " " + MedicalSchoolTitle).Trim(); }
        }

        // a faculty administrator acts for the chairs and chiefs of the units assigned to him; anyone else acts as himself
        public virtual IList<User> Aliases
        {
            get
            {
                // A new repository query runs on each read, so code that reads Aliases or
                // AliasOrSelf repeatedly pays for it each time.
                if (UserType == "Faculty Administrator")
                {
                    return new UserRepository().GetAliasesForFacultyAdministrator(Id);
                }

                // Every other user type aliases only to itself, so for them the list holds exactly
                // one user.
                return new List<User> { this };
            }
        }

        public virtual User AliasOrSelf
        {
            // Falls back to the user himself when a faculty administrator's query returns no
            // aliases.
            get { return Aliases.FirstOrDefault() ?? this; }
        }

        /// <summary>
        /// Both lists start empty, so a newly built user can be enumerated without null checks.
        /// </summary>
        public User()
        {
            AdministratorAssignments = new List<AdministratorAssignment>();
            WorkflowSteps = new List<WorkflowStep>();
        }

        public virtual bool HasDepartmentLevelPurview(List<AdministratorAssignment> assignments)
        {
            // System administrators and department chairs pass without the assignments being read;
            // for a faculty administrator the list must not be null.
            if (UserType == "System Administrator" || UserType == "Department Chair")
            {
                return true;
            }

            // A faculty administrator qualifies only through an assignment with neither division
            // nor subdivision set; any other user type gets false.
            return UserType == "Faculty Administrator" && assignments.Any(a => a.Division == null && a.Subdivision == null);
        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
