using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// The assessment has one question, a free text (Question03, the one the assessments panel edits and saves).
    /// A reviewer sees the assessments made at his step and the steps before it; administrators see them all.
    /// </summary>
    public class AssessmentsPlugin : IAssessmentsPlugin
    {
        // the user's assessment of the response, or a new one to fill in
        public Assessment GetAssessmentOfResponseFromUser(Response response, User user)
        {
            var assessment = new AssessmentRepository().GetAssessmentOfResponseFromUser(response.Id, user.Id)
                ?? new Assessment { Response = response, User = user };
            return WithQuestions(assessment);
        }

        public List<Assessment> GetAssessmentsVisibleByUser(Response response, User user)
        {
            var assessments = new AssessmentRepository().GetAssessmentsOfResponse(response.Id).Select(WithQuestions).ToList();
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

        private static Assessment WithQuestions(Assessment assessment)
        {
            assessment.Question03 = new FreeTextAssessmentQuestion { QuestionText = "Your assessment of this self-evaluation", DefaultAnswer = string.Empty };
            return assessment;
        }
    }
}
