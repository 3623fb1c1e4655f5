/*
 * Works out what one user may do with one response from its workflow steps, its current position
 * and whether it is completed. The checks run in a fixed order and each role returns at once:
 * system administrator, owner, reviewer, then administrator of the owner. So an owner who also
 * reviews, or a reviewer who also administers the owner, gets only the earlier role's rights.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// The owner edits and submits at step 1; a reviewer sees the response once it has reached his step and acts on it
    /// while it is there; a faculty administrator of the owner's unit looks on; the system administrator does all.
    /// </summary>
    public class PrivilegeManager : IPrivilegeManager
    {
        public ResponsePrivileges GetUserPrivilegesForResponse(User user, Response response)
        {
            var privileges = new ResponsePrivileges();
            if (user == null || response == null || response.User == null)
            {
                // A missing user, response or owner yields an empty set.
                return privileges;
            }

            var steps = Workflow.Steps(response);
            var position = Workflow.Position(response);
            var completed = Workflow.IsCompleted(response);

            if (user.UserType == "System Administrator")
            {
                Add(privileges, ResponsePrivilege.View, ResponsePrivilege.ViewDownwardComments, ResponsePrivilege.ViewUpwardComments,
                    ResponsePrivilege.ViewAssessments, ResponsePrivilege.ManageCurriculumVitae);
                if (completed)
                {
                    privileges.Add(ResponsePrivilege.Reopen);
                }
                else
                {
                    privileges.Add(ResponsePrivilege.MoveNext);
                    // Moving back is offered only past the first step.
                    if (position > 1)
                    {
                        privileges.Add(ResponsePrivilege.MovePrevious);
                    }
                }
                return privileges;
            }

            if (response.User.Id == user.Id)
            {
                Add(privileges, ResponsePrivilege.View, ResponsePrivilege.ViewDownwardComments);
                // The owner may change the response only while it sits at step 1 and is not
                // completed.
                if (!completed && position == 1)
                {
                    Add(privileges, ResponsePrivilege.Edit, ResponsePrivilege.CommentDownward, ResponsePrivilege.MoveNext, ResponsePrivilege.ManageCurriculumVitae);
                }
                return privileges;
            }

            var step = Workflow.StepOf(steps, user);
            // Step 1 belongs to the owner, so only later steps make a reviewer. Example with the
            // user at step 3: position 2 gives nothing, 3 gives viewing and acting, 4 gives
            // viewing only, and a completed response gives viewing.
            if (step != null && step.Position > 1)
            {
                if (completed || position >= step.Position)
                {
                    Add(privileges, ResponsePrivilege.View, ResponsePrivilege.ViewDownwardComments, ResponsePrivilege.ViewUpwardComments, ResponsePrivilege.ViewAssessments);
                }
                if (!completed && position == step.Position)
                {
                    Add(privileges, ResponsePrivilege.CommentDownward, ResponsePrivilege.CommentUpward, ResponsePrivilege.Assess,
                        ResponsePrivilege.MoveNext, ResponsePrivilege.MovePrevious, ResponsePrivilege.ManageCurriculumVitae);
                }
                // Reopen goes to the reviewer whose step matches the position the completed
                // response reports.
                if (completed && step.Position == position)
                {
                    privileges.Add(ResponsePrivilege.Reopen);
                }
                return privileges;
            }

            // Users with no reviewing step get view rights only when Workflow.AdministersUser says
            // they administer the owner.
            if (Workflow.AdministersUser(user, response.User))
            {
                Add(privileges, ResponsePrivilege.View, ResponsePrivilege.ViewDownwardComments, ResponsePrivilege.ViewUpwardComments,
                    ResponsePrivilege.ViewAssessments, ResponsePrivilege.ManageCurriculumVitae);
            }

            return privileges;
        }

        private static void Add(ResponsePrivileges privileges, params ResponsePrivilege[] items)
        {
            foreach (var item in items)
            {
                privileges.Add(item);
            }
        }
    }
}
