/*
 * Reads Division entities, either all of them sorted by name with subdivisions loaded, or one by
 * exact name.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class DivisionRespository : NHiberanteRepository<Division>
    {

        /// <summary>
        /// The Subdivisions join yields one row per subdivision, and DistinctRootEntity folds them
        /// back to one Division each.
        /// </summary>
        public override List<Division> GetAll()
        {
            var divisions = Session.CreateCriteria<Division>()
                .AddOrder(Order.Asc("Name"))
                .SetFetchMode("Subdivisions", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Division>().ToList();
            return divisions ?? (new List<Division>());

           
        }

        /// <summary>
        /// Null when the name matches nothing; NHibernate throws if several divisions share it.
        /// </summary>
        public Division GetByName(string name)
        {
            var division = Session.CreateCriteria<Division>()
                .Add(Restrictions.Eq("Name", name))
                .UniqueResult<Division>();
            return division;

          
        }
    }
}
