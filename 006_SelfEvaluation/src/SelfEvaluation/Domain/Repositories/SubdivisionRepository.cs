/*
 * Reads Subdivision entities through the inherited NHibernate Session, either all of them or one
 * by exact name.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class SubdivisionRespository : NHiberanteRepository<Subdivision>
    {

        /// <summary>
        /// Unlike the department and division lists, no order or eager join is set here, so rows
        /// come back in whatever order the database gives.
        /// </summary>
        public override List<Subdivision> GetAll()
        {
            var subdivisions = Session.CreateCriteria<Subdivision>()
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Subdivision>().ToList();
            return subdivisions ?? new List<Subdivision>();
            
        }

        /// <summary>
        /// Null if the name is unknown; NHibernate throws if more than one subdivision has it.
        /// </summary>
        public Subdivision GetByName(string name)
        {
            var subdivision = Session.CreateCriteria<Subdivision>()
                .Add(Restrictions.Eq("Name", name))
                .UniqueResult<Subdivision>();
            return subdivision;
            
        }
    }
}
