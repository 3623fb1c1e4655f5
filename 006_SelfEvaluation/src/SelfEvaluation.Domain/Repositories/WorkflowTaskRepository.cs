/*
 * Repository for WorkflowTask entities that can be built with or without an explicit ISession,
 * offering one criteria query over WorkflowStep records and one raw SQL delete of task rows.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class WorkflowTaskRepository : NHiberanteRepository<WorkflowTask>
    {
        public WorkflowTaskRepository()
        {
        }

        public WorkflowTaskRepository(ISession session) : base(session)
        {
        }

        public List<WorkflowStep> GetWorkflowTasksForResponse(int ownerId, string workflowType)
        {
            // Selects WorkflowStep rows whose WorkflowUser id equals ownerId and whose
            // WorkflowType matches, join-fetching WorkflowUser and StepUser so both are loaded
            // without further queries.
            List<WorkflowStep> steps = Session.CreateCriteria<WorkflowStep>().Add(
                Restrictions.And(
                    Restrictions.Eq("WorkflowUser.Id", ownerId),
                    Restrictions.Eq("WorkflowType", workflowType)
                )).SetFetchMode("WorkflowUser", FetchMode.Join).SetFetchMode("StepUser", FetchMode.Join).List<WorkflowStep>().ToList();

            return steps;
        }

        public void DeleteWorkflowTasksForResponse(int responseId)
        {
            // The native SQL DELETE removes every task row for the response in one statement;
            // UniqueResult executes it and its return value is discarded.
            var query = Session.CreateSQLQuery("DELETE FROM [priraria].WorkflowTasks WHERE ResponseId = :responseId")
                .SetParameter("responseId", responseId).UniqueResult();
        }
    }
}
