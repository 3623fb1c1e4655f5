/*
 * Maps the Departments table and its divisions.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class DepartmentMap : ClassMap<Department>
    {
        public DepartmentMap()
        {
            this.Table("Departments");
            this.Id(x => x.Id);
            this.Map(x => x.Name);
            // Not inverse, so NHibernate also writes DepartmentId from this side; divisions load
            // sorted by Name, and saves and deletes cascade down to them.
            this.HasMany<Division>(x => x.Divisions).OrderBy("Name").KeyColumn("DepartmentId").Cascade.All();
        }
    }
}
