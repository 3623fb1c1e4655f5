/*
 * Picks the start page: administrators go to the admin home, users holding a reviewing step after
 * position 1 go to the delegate queue, and everyone else to the faculty profile.
 */
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    public class NavigationPlugin : INavigationPlugin
    {
        public string GetStartPage(User user)
        {
            if (user.UserType == "System Administrator" || user.UserType == "Faculty Administrator")
            {
                return "~/Admin/Home.aspx";
            }

            var reviews = new WorkflowStepRepository().GetWorkflowStepsInvolvingUser(user.Id).Any(s => s.Position > 1 && s.StepUser.Id == user.Id);
            return reviews ? "~/DelegateQueue.aspx" : "~/FacultyProfile.aspx";
        }
    }
}
