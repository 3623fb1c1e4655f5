using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// A reviewer sees the assessments made at his step and the steps before it; administrators see them all.
    /// </summary>
    public class AssessmentsPlugin : IAssessmentsPlugin
    {
        public Assessment GetAssessmentOfResponseFromUser(Response response, User user)
        {
            return new AssessmentRepository().GetAssessmentOfResponseFromUser(response.Id, user.Id);
        }

        public List<Assessment> GetAssessmentsVisibleByUser(Response response, User user)
        {
            var assessments = new AssessmentRepository().GetAssessmentsOfResponse(response.Id);
            if (user.UserType == "System Administrator" || Workflow.AdministersUser(user, response.User))
            {
                return assessments;
            }

            var steps = Workflow.Steps(response);
            var ownStep = user.Aliases.Select(a => Workflow.StepOf(steps, a)).Where(s => s != null).Select(s => s.Position).DefaultIfEmpty(0).Max();
            return assessments.Where(a =>
            {
                var step = Workflow.StepOf(steps, a.User);
                return step != null && step.Position <= ownStep;
            }).ToList();
        }
    }
}
