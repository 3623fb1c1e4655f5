/*
 * Maps the AdministratorAssignments table, linking a user to a department, division and
 * subdivision by four foreign keys.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class AdministratorAssignmentMap : ClassMap<AdministratorAssignment>
    {
        public AdministratorAssignmentMap()
        {
            this.Table("AdministratorAssignments");
            this.Id(x => x.Id);
            // UserId also keys UserMap's inverse AdministratorAssignments collection, so this
            // reference is the side that writes the column.
            this.References(x => x.User).Column("UserId");
            this.References(x => x.Department).Column("DepartmentId");
            this.References(x => x.Division).Column("DivisionId");
            this.References(x => x.Subdivision).Column("SubdivisionId");
        }
    }
}
