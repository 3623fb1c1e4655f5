/*
 * Lists WorkflowAction entities either by the user who acted or by the response they belong to.
 * Each is a plain Criteria query with distinct-root filtering and no eager joins.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class WorkflowActionRepository : NHiberanteRepository<WorkflowAction>
    {
        /// <summary>
        /// Filters on the ActingUser foreign key; an unknown id gives an empty list.
        /// </summary>
        public List<WorkflowAction> WorkflowActionsFromUser(int userId)
        {
            return Session.CreateCriteria<WorkflowAction>()
                .Add(Restrictions.Eq("ActingUser.Id", userId))
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<WorkflowAction>()
                .ToList();
        }

        /// <summary>
        /// Filters on the Response foreign key; no order is set on the list.
        /// </summary>
        public List<WorkflowAction> WorkflowActionsForResponse(int responseId)
        {
            return Session.CreateCriteria<WorkflowAction>()
                .Add(Restrictions.Eq("Response.Id", responseId))
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<WorkflowAction>()
                .ToList();
        }
    }
}
