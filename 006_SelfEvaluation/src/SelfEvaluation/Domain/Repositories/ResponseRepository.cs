/*
 * Reads Response entities by id, by a set of ids, by owning user or by evaluation using NHibernate
 * Criteria. Most queries join User and Evaluation so both come back filled in. The per-evaluation
 * query fetches only User, and only the id-set and per-user lists apply distinct-root filtering to
 * the joined rows.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class ResponseRepository : NHiberanteRepository<Response>
    {
        public ResponseRepository() { }
        public ResponseRepository(ISession session) : base(session) { }

        /// <summary>
        /// Null when no response has this id; User and Evaluation come from the same query.
        /// </summary>
        public override Response GetById(int id)
        {
            return Session.CreateCriteria<Response>()
                .Add(Restrictions.Eq("Id", id))
                .SetFetchMode("User", FetchMode.Join)
                .SetFetchMode("Evaluation", FetchMode.Join)
                .UniqueResult<Response>();
        }

        /// <summary>
        /// Ids that match no response are skipped. No ordering is set, so the list need not follow
        /// the order of ids.
        /// </summary>
        public List<Response> GetByIds(int[] ids)
        {
            return Session.CreateCriteria<Response>()
                .Add(Restrictions.In("Id", ids))
                .SetFetchMode("User", FetchMode.Join)
                .SetFetchMode("Evaluation", FetchMode.Join)
                .SetResultTransformer(new DistinctRootEntityResultTransformer())
                .List<Response>().ToList();
        }

        /// <summary>
        /// Returns all responses whose User has the given id, each with its Evaluation loaded.
        /// </summary>
        public List<Response> GetResponsesForUser(int userId)
        {
            return Session.CreateCriteria<Response>()
                .Add(Restrictions.Eq("User.Id", userId))
                .SetFetchMode("User", FetchMode.Join)
                .SetFetchMode("Evaluation", FetchMode.Join)
                .SetResultTransformer(new DistinctRootEntityResultTransformer())
                .List<Response>().ToList();
        }

        /// <summary>
        /// Filters on the Evaluation foreign key and eagerly fetches only User, with no distinct
        /// transform.
        /// </summary>
        public List<Response> GetResponsesForEvaluation(int evaluationId)
        {
            return Session.CreateCriteria<Response>()
                .Add(Restrictions.Eq("Evaluation.Id", evaluationId))
                .SetFetchMode("User", FetchMode.Join)
                .List<Response>().ToList();
        }
    }
}
