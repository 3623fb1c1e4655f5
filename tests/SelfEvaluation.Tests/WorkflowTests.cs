/*
 * Tests of WorkflowPlugin that run against a database session from Site.Request rather than
 * through HTTP. SubmittedFlow builds an owner, a division chief and a department chair, a workflow
 * through them in that order, and a response owned by the owner. Each test then moves that
 * response with MoveToNextStep, Recall, Reopen or MoveToPreviousStep and checks its position, task
 * and status. Positions count from 1 for the owner, so the chief holds step 2 and the chair step
 * 3.
 */
using System;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class WorkflowTests
    {
        /// <summary>
        /// Returns the unsubmitted response together with the three users, so tests can act as each
        /// of them.
        /// </summary>
        private static (Response response, User owner, User chief, User chair) SubmittedFlow(NHibernate.ISession session)
        {
            var department = Data.Department(session);
            var owner = Data.User(session, "Faculty", department);
            var chief = Data.User(session, "Division Chief", department);
            var chair = Data.User(session, "Department Chair", department);
            Data.Workflow(session, owner, chief, chair);
            var response = Data.Response(session, Data.Evaluation(session, department), owner);
            // Flushing writes the new rows before the plugin runs, so its queries and the
            // repository can see them.
            session.Flush();
            return (response, owner, chief, chair);
        }

        [Fact]
        public void SubmittingMovesTheResponseToTheFirstReviewerAndRecordsTheAction()
        {
            using (var session = Site.Request())
            {
                var (response, owner, chief, _) = SubmittedFlow(session);
                var workflow = new WorkflowPlugin();
                Assert.Equal("Submit", workflow.GetNextStepButtonText(response, owner));

                workflow.MoveToNextStep(response, owner);

                // Clearing the session empties NHibernate's first-level cache, so GetById reloads
                // the response from the database and the checks cover what was actually saved.
                session.Clear();
                var saved = new ResponseRepository().GetById(response.Id);
                Assert.Equal(2, saved.WorkflowPosition);
                Assert.Equal("Review", saved.WorkflowTask);
                Assert.Equal("In Progress", saved.Status);
                // Exactly one task may be open after submit, and it must be addressed to the
                // chief.
                Assert.Equal(chief.Id, saved.WorkflowTasks.Single(t => t.CompletedOn == null).ToUser.Id);
                Assert.Equal("Submit", saved.WorkflowActions.Single().Action);
            }
        }

        [Fact]
        public void MovingPastTheLastStepCompletesAndReopeningReturnsItToTheLastReviewer()
        {
            using (var session = Site.Request())
            {
                var (response, owner, chief, chair) = SubmittedFlow(session);
                var workflow = new WorkflowPlugin();
                workflow.MoveToNextStep(response, owner);
                workflow.MoveToNextStep(response, chief);
                // At the last step, the chair's button reads Complete instead of Submit.
                Assert.Equal("Complete", workflow.GetNextStepButtonText(response, chair));
                workflow.MoveToNextStep(response, chair);
                Assert.Equal("Completed", response.Status);

                // Reopening a completed response puts it back on the chair's review step, position
                // 3, not on the owner's.
                workflow.Reopen(response, chair);
                Assert.Equal("In Progress", response.Status);
                Assert.Equal(3, response.WorkflowPosition);
                Assert.Equal("Review", response.WorkflowTask);
            }
        }

        [Fact]
        public void TheOwnerRecallsOnlyWhileTheFirstReviewerHoldsIt()
        {
            using (var session = Site.Request())
            {
                var (response, owner, chief, _) = SubmittedFlow(session);
                var workflow = new WorkflowPlugin();
                workflow.MoveToNextStep(response, owner);
                // While the chief holds it at position 2, recall sends it back to the owner's
                // Revise step at position 1.
                workflow.Recall(response, owner);
                Assert.Equal(1, response.WorkflowPosition);
                Assert.Equal("Revise", response.WorkflowTask);

                workflow.MoveToNextStep(response, owner);
                workflow.MoveToNextStep(response, chief);
                // Once the chief has passed it on to position 3, recall leaves it there.
                workflow.Recall(response, owner);
                Assert.Equal(3, response.WorkflowPosition);
            }
        }

        [Fact]
        public void ReturningGoesOnlyToAnEarlierStep()
        {
            using (var session = Site.Request())
            {
                var (response, owner, chief, chair) = SubmittedFlow(session);
                var workflow = new WorkflowPlugin();
                workflow.MoveToNextStep(response, owner);
                workflow.MoveToNextStep(response, chief);

                // For the chair at step 3, the earlier holders are listed in step order: owner,
                // then chief.
                Assert.Equal(new[] { owner.Id, chief.Id }, workflow.GetPreviousStepUsers(response, chair).Select(i => i.Value.Id));
                // Naming the current holder as target is refused with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => workflow.MoveToPreviousStep(response, chair, chair));

                workflow.MoveToPreviousStep(response, chair, owner);
                Assert.Equal(1, response.WorkflowPosition);
                Assert.Equal("Revise", response.WorkflowTask);
            }
        }
    }
}
