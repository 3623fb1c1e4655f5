/*
 * Reads and deletes WorkflowStep rows, which link a WorkflowUser and a StepUser under a
 * WorkflowType string. The read queries differ only in which side and which fields they filter on,
 * and all load both users in the same query. The delete is native SQL limited to one WorkflowUser
 * and one type.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class WorkflowStepRepository : NHiberanteRepository<WorkflowStep>
    {
        public WorkflowStepRepository() { }
        public WorkflowStepRepository(ISession session) : base(session) { }

        /// <summary>
        /// Both conditions must hold: ownerId is compared with WorkflowUser.Id, and WorkflowType
        /// must match the text exactly. Steps of the same user under another type are left out.
        /// </summary>
        public List<WorkflowStep> GetWorkflowStepsForResponse(int ownerId, string workflowType)
        {
            return Session.CreateCriteria<WorkflowStep>()
                        .Add(Restrictions.And(
                            Restrictions.Eq("WorkflowUser.Id", ownerId),
                            Restrictions.Eq("WorkflowType", workflowType)))
                        .SetFetchMode("WorkflowUser", FetchMode.Join)
                        .SetFetchMode("StepUser", FetchMode.Join)
                        .List<WorkflowStep>().ToList();
        }

        /// <summary>
        /// Returns every step whose WorkflowUser is this user, of any workflow type.
        /// </summary>
        public List<WorkflowStep> GetWorkflowStepsForUser(int userId)
        {
            return Session.CreateCriteria<WorkflowStep>()
                        .Add(Restrictions.Eq("WorkflowUser.Id", userId))
                        .SetFetchMode("WorkflowUser", FetchMode.Join)
                        .SetFetchMode("StepUser", FetchMode.Join)
                        .List<WorkflowStep>().ToList();
        }

        /// <summary>
        /// Returns steps where the user is the StepUser, whoever the WorkflowUser is.
        /// </summary>
        public List<WorkflowStep> GetWorkflowStepsInvolvingUser(int userId)
        {
            return Session.CreateCriteria<WorkflowStep>()
                        .Add(Restrictions.Eq("StepUser.Id", userId))
                        .SetFetchMode("WorkflowUser", FetchMode.Join)
                        .SetFetchMode("StepUser", FetchMode.Join)
                        .List<WorkflowStep>().ToList();
        }

        /// <summary>
        /// Removes only this workflow type's steps for the user. It runs as native SQL, so
        /// WorkflowStep objects already loaded in the session are not updated.
        /// </summary>
        public void DeleteAllForUser(int userId, string workflowType)
        {
            Session.CreateSQLQuery("DELETE FROM [priraria].WorkflowSteps WHERE WorkflowUserId = :userId AND WorkflowType = :workflowType")
                .SetParameter("userId", userId)
                .SetParameter("workflowType", workflowType)
                .UniqueResult();
        }
    }
}
