/*
 * Asks PrivilegeManager what each user may do with one response. The response's WorkflowPosition
 * and Status are changed in memory between calls and the same question is asked again. The first
 * test walks a three-step workflow: the owner can edit only at step 1, and each reviewer gets
 * nothing until the response reaches him, then keeps View afterwards. The second test covers
 * Reopen, which needs status "Completed", and the view-only rights of a faculty administrator
 * assigned to the response's department.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class PrivilegeTests
    {
        [Fact]
        public void OwnerEditsAtHisStepAndReviewerActsOnlyWhenItReachesHim()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var chief = Data.User(session, "Division Chief", department);
                var chair = Data.User(session, "Department Chair", department);
                var stranger = Data.User(session, "Faculty", department);
                // Owner at 1, chief at 2, chair at 3; the stranger is in no step.
                Data.Workflow(session, owner, chief, chair);
                // Default position 1, the owner's step.
                var response = Data.Response(session, Data.Evaluation(session, department), owner);
                session.Flush();
                var manager = new PrivilegeManager();

                Assert.True(manager.GetUserPrivilegesForResponse(owner, response).Has(ResponsePrivilege.Edit));
                // Before the response reaches him, the chief cannot even view it.
                Assert.False(manager.GetUserPrivilegesForResponse(chief, response).Has(ResponsePrivilege.View));
                Assert.False(manager.GetUserPrivilegesForResponse(stranger, response).Has(ResponsePrivilege.View));

                // Position 2 is the chief's step.
                response.WorkflowPosition = 2;
                Assert.False(manager.GetUserPrivilegesForResponse(owner, response).Has(ResponsePrivilege.Edit));
                var chiefs = manager.GetUserPrivilegesForResponse(chief, response);
                Assert.True(chiefs.Has(ResponsePrivilege.Assess) && chiefs.Has(ResponsePrivilege.MoveNext) && chiefs.Has(ResponsePrivilege.MovePrevious));
                // The chair, at step 3, still sees nothing.
                Assert.False(manager.GetUserPrivilegesForResponse(chair, response).Has(ResponsePrivilege.View));

                // Past the chief's step he keeps View but can no longer move it on.
                response.WorkflowPosition = 3;
                var chiefsLater = manager.GetUserPrivilegesForResponse(chief, response);
                Assert.True(chiefsLater.Has(ResponsePrivilege.View));
                Assert.False(chiefsLater.Has(ResponsePrivilege.MoveNext));
            }
        }

        [Fact]
        public void OnlyACompletedResponseCanBeReopenedAndAdministratorsOfTheUnitLookOn()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var chair = Data.User(session, "Department Chair", department);
                var sysadmin = Data.User(session, "System Administrator", department);
                var facultyAdmin = Data.User(session, "Faculty Administrator", department);
                // Same user type as facultyAdmin but in another department with no assignment, so
                // he gets no View.
                var otherAdmin = Data.User(session, "Faculty Administrator", Data.Department(session));
                session.Save(new AdministratorAssignment { User = facultyAdmin, Department = department });
                Data.Workflow(session, owner, chair);
                // Position 2 is the chair's step here, with the default status "In Progress".
                var response = Data.Response(session, Data.Evaluation(session, department), owner, 2);
                session.Flush();
                var manager = new PrivilegeManager();

                // Not yet completed, so even the system administrator cannot reopen.
                Assert.False(manager.GetUserPrivilegesForResponse(sysadmin, response).Has(ResponsePrivilege.Reopen));
                response.Status = "Completed";
                Assert.True(manager.GetUserPrivilegesForResponse(sysadmin, response).Has(ResponsePrivilege.Reopen));
                Assert.True(manager.GetUserPrivilegesForResponse(chair, response).Has(ResponsePrivilege.Reopen));

                var looking = manager.GetUserPrivilegesForResponse(facultyAdmin, response);
                Assert.True(looking.Has(ResponsePrivilege.View) && looking.Has(ResponsePrivilege.ViewAssessments));
                // The assigned administrator may view the response and its assessments but cannot
                // assess.
                Assert.False(looking.Has(ResponsePrivilege.Assess));
                Assert.False(manager.GetUserPrivilegesForResponse(otherAdmin, response).Has(ResponsePrivilege.View));
            }
        }
    }
}
