/*
 * Reads Department entities through the inherited NHibernate Session. It returns either all of
 * them, sorted by name with divisions and subdivisions loaded, or a single one by exact name.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class DepartmentRepository : NHiberanteRepository<Department>
    {
        /// <summary>
        /// Joining Divisions and their Subdivisions repeats each department once per child row.
        /// DistinctRootEntity keeps one Department per department in the name-ordered result.
        /// </summary>
        public override List<Department> GetAll()
        {
            var departments = Session.CreateCriteria<Department>()
                .AddOrder(Order.Asc("Name"))
                .SetFetchMode("Divisions", FetchMode.Join)
                .SetFetchMode("Divisions.Subdivisions", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Department>().ToList();
            return departments ?? (new List<Department>());
            
        }

        /// <summary>
        /// Returns null when no department has this name; UniqueResult throws if more than one
        /// does.
        /// </summary>
        public Department GetByName(string name)
        {
            var department = Session.CreateCriteria<Department>()
                .Add(Restrictions.Eq("Name", name))
                .UniqueResult<Department>();
            return department;
            
        }
    }
}
