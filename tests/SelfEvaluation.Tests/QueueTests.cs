/*
 * Builds two responses in one evaluation that share a chief reviewer: one waiting at the chief's
 * step, one not started at its owner's step. It then checks the faculty, delegate and system
 * queues from QueuePlugin. Each queue item carries the response id and flags such as CanEdit,
 * CanRecall and CanDelete. The delegate and system queues are filtered by year, and the system
 * queue also by department and last name.
 */
using System.Linq;
using SelfEvaluation.Domain;
using SelfEvaluation.Plugins;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class QueueTests
    {
        [Fact]
        public void FacultyDelegateAndSystemQueuesShowWhoMayActOnEachResponse()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var other = Data.User(session, "Faculty", department);
                var chief = Data.User(session, "Division Chief", department);
                var sysadmin = Data.User(session, "System Administrator", department);
                Data.Workflow(session, owner, chief);
                Data.Workflow(session, other, chief);
                // Year 2031 is not Data's default of 2026, which the other tests use, so the
                // year-filtered queues here see only these two responses.
                var evaluation = Data.Evaluation(session, department, 2031);
                var waiting = Data.Response(session, evaluation, owner, 2);
                // At step 1 and "Not Started", so this one still waits on its owner.
                var notYet = Data.Response(session, evaluation, other, 1, "Not Started");
                session.Flush();
                var queues = new QueuePlugin();

                var mine = queues.GetFacultyQueueItems(owner).Single();
                Assert.Equal(waiting.Id, mine.ResponseId);
                // The owner's response sits with the chief, so the owner cannot edit it but can
                // recall it.
                Assert.False(mine.CanEdit);
                Assert.True(mine.CanRecall);
                Assert.True(queues.GetFacultyQueueItems(other).Single().CanEdit);

                // All shows both responses in the chief's workflows; ActionRequired keeps only the
                // one at his step.
                var all = queues.GetDelegateQueueView(chief, QueueShowFilter.All, 2031, null, new PagedQueryConfiguration());
                Assert.Equal(2, all.QueueItems.Count);
                var actionRequired = queues.GetDelegateQueueView(chief, QueueShowFilter.ActionRequired, 2031, null, new PagedQueryConfiguration());
                Assert.Equal(waiting.Id, actionRequired.QueueItems.Single().ResponseId);
                Assert.Equal(2031, queues.GetDelegateQueueYearFilterValues(chief).First().Value);

                // The chief is not a system administrator, so his system queue is empty.
                Assert.Empty(queues.GetSystemQueueItems(chief, 2031, null, null, null, new PagedQueryConfiguration()));
                // Filtered by department id and by other's last name, which Data.Unique makes
                // distinct, so only notYet is found.
                var system = queues.GetSystemQueueItems(sysadmin, 2031, department.Id, null, other.LastName, new PagedQueryConfiguration());
                Assert.Equal(notYet.Id, system.Single().ResponseId);
                Assert.True(system.Single().CanDelete);
            }
        }
    }
}
