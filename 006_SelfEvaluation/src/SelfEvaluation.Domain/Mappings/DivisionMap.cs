/*
 * Maps the Divisions table between departments and subdivisions.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class DivisionMap : ClassMap<Division>
    {
        public DivisionMap()
        {
            this.Table("Divisions");
            this.Id(x => x.Id);
            this.Map(x => x.Name);
            this.References(x => x.Department).Column("DepartmentId");
            // Cascade.All carries saves and deletes on to subdivisions, so deleting a department
            // removes its divisions and their subdivisions too.
            this.HasMany<Subdivision>(x => x.Subdivisions).OrderBy("Name").KeyColumn("DivisionId").Cascade.All();
        }
    }
}
