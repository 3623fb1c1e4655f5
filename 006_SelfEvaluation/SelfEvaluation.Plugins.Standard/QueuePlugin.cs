/*
 * Builds the queue views over responses. GetFacultyQueueItems lists a user's own responses with
 * what the owner may still do; GetDelegateQueueView and GetDelegateQueueYearFilterValues both
 * start from ReviewedResponses, the responses whose workflow gives the user a step after position
 * 1; GetSystemQueueItems lists all responses, for the system administrator only. Each item's Level
 * comes from Level, and its action flags from the workflow position.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// The faculty member's own responses, the responses on a reviewer's steps, and every response for the system administrator.
    /// </summary>
    public class QueuePlugin : IQueuePlugin
    {
        public List<FacultyQueueItem> GetFacultyQueueItems(User user)
        {
            var actions = new WorkflowActionRepository();
            // Newest evaluation years come first.
            return new ResponseRepository().GetResponsesForUser(user.Id)
                .OrderByDescending(r => r.Evaluation.Year)
                .Select(r =>
                {
                    var steps = Workflow.Steps(r);
                    var position = Workflow.Position(r);
                    // The lowest step position above 1, or 0 when there is none; with steps 1, 2,
                    // 3 a response at position 2 can be recalled, at 3 it cannot.
                    var firstReview = steps.Where(s => s.Position > 1).Select(s => s.Position).DefaultIfEmpty(0).Min();
                    return new FacultyQueueItem
                    {
                        ResponseId = r.Id,
                        ResponseType = r.ResponseType,
                        CvFileName = r.CvFileName,
                        CvStatus = r.CvStatus,
                        EvaluationId = r.Evaluation.Id,
                        EvaluationYear = r.Evaluation.Year,
                        Level = Level(r, steps),
                        Status = r.Status,
                        Actions = actions.WorkflowActionsForResponse(r.Id),
                        CanView = true,
                        CanEdit = !Workflow.IsCompleted(r) && position == 1,
                        CanRecall = !Workflow.IsCompleted(r) && position == firstReview
                    };
                }).ToList();
        }

        public DelegateQueueView GetDelegateQueueView(User user, QueueShowFilter showFilter, int? yearFilter, string nameFilter, PagedQueryConfiguration config)
        {
            var view = new DelegateQueueView
            {
                PageTitle = "Evaluations To Review",
                PrimaryDelegateColumnTitle = "Primary Delegate",
                SecondaryDelegateColumnTitle = "Secondary Delegate",
                MoveNextButtonText = "Move Next",
                MovePreviousButtonText = "Move Previous",
                ShowMyEvaluationsLink = new ResponseRepository().GetResponsesForUser(user.Id).Count > 0,
                ShowAdminHomeLink = user.UserType == "System Administrator" || user.UserType == "Faculty Administrator"
            };

            // Year and name filters are applied inside ReviewedResponses.
            foreach (var response in ReviewedResponses(user, yearFilter, nameFilter))
            {
                var steps = Workflow.Steps(response);
                var step = Workflow.StepOf(steps, user);
                // The user must act when the open response sits at the user's own step; this one
                // flag allows moving in either direction.
                var atUser = !Workflow.IsCompleted(response) && Workflow.Position(response) == step.Position;
                // With ActionRequired only those items stay; any other filter keeps every reviewed
                // response.
                if (showFilter == QueueShowFilter.ActionRequired && !atUser)
                {
                    continue;
                }

                var owner = response.User;
                view.QueueItems.Add(new DelegateQueueItem
                {
                    UserId = owner.Id,
                    UserDisplayName = owner.DisplayName,
                    PrimaryDelegateDisplayName = owner.PrimaryDelegate != null ? owner.PrimaryDelegate.DisplayName : string.Empty,
                    SecondaryDelegateDisplayName = owner.SecondaryDelegate != null ? owner.SecondaryDelegate.DisplayName : string.Empty,
                    ResponseId = response.Id,
                    ResponseType = response.ResponseType,
                    CvFileName = response.CvFileName,
                    CvStatus = response.CvStatus,
                    Level = Level(response, steps),
                    ReviewType = response.Evaluation.ReviewType,
                    Status = response.Status,
                    CanView = true,
                    CanMoveToNext = atUser,
                    CanMoveToPrevious = atUser,
                    CanRecall = false
                });
            }

            return view;
        }

        public List<SystemQueueItem> GetSystemQueueItems(User user, int? yearFilter, int? departmentFilter, int? divisionFilter, string nameFilter, PagedQueryConfiguration config)
        {
            // Anyone but the system administrator gets an empty list.
            if (user == null || user.UserType != "System Administrator")
            {
                return new List<SystemQueueItem>();
            }

            // Filters apply only when given; the name filter is a case-insensitive prefix of the
            // last name, so "mc" keeps "McLean". Department and primary division names come from
            // the response, the secondary division from the user, and only "Not Started" responses
            // may be deleted.
            return new ResponseRepository().GetAll()
                .Where(r => yearFilter == null || r.Evaluation.Year == yearFilter)
                .Where(r => departmentFilter == null || (r.User.Department != null && r.User.Department.Id == departmentFilter))
                .Where(r => divisionFilter == null || (r.User.PrimaryDivision != null && r.User.PrimaryDivision.Id == divisionFilter))
                .Where(r => string.IsNullOrEmpty(nameFilter) || (r.User.LastName ?? string.Empty).StartsWith(nameFilter, System.StringComparison.OrdinalIgnoreCase))
                .OrderBy(r => r.User.LastName).ThenBy(r => r.User.FirstName)
                .Select(r => new SystemQueueItem
                {
                    DepartmentName = r.Department ?? string.Empty,
                    PrimaryDivisionName = r.Division ?? string.Empty,
                    SecondaryDivisionName = r.User.SecondaryDivision != null ? r.User.SecondaryDivision.Name : string.Empty,
                    UserId = r.User.Id,
                    UserDisplayName = r.User.DisplayName,
                    ResponseId = r.Id,
                    CvFileName = r.CvFileName,
                    CvStatus = r.CvStatus,
                    Level = Level(r, Workflow.Steps(r)),
                    ReviewType = r.Evaluation.ReviewType ?? string.Empty,
                    Status = r.Status ?? string.Empty,
                    CanView = true,
                    CanDelete = r.Status == "Not Started"
                }).ToList();
        }

        public List<LookupListItem<int>> GetDelegateQueueYearFilterValues(User user)
        {
            // Only years present among reviewed responses appear, newest first, and the newest is
            // marked default.
            var years = ReviewedResponses(user, null, null).Where(r => r.Evaluation.Year.HasValue)
                .Select(r => r.Evaluation.Year.Value).Distinct().OrderByDescending(y => y).ToList();
            return years.Select((y, i) => new LookupListItem<int> { Text = y.ToString(), Value = y, IsDefault = i == 0 }).ToList();
        }

        // the responses of the users in whose workflows the user has a reviewing step
        private static IEnumerable<Response> ReviewedResponses(User user, int? yearFilter, string nameFilter)
        {
            var responses = new ResponseRepository();
            // Each reviewing step contributes its workflow owner's responses of that step's
            // workflow type; GroupBy on Id keeps one copy when several steps lead to the same
            // response. The query is lazy, so each enumeration reads the repositories again.
            return new WorkflowStepRepository().GetWorkflowStepsInvolvingUser(user.Id)
                .Where(s => s.Position > 1 && s.StepUser.Id == user.Id)
                .SelectMany(s => responses.GetResponsesForUser(s.WorkflowUser.Id).Where(r => r.ResponseType == s.WorkflowType))
                .Where(r => yearFilter == null || r.Evaluation.Year == yearFilter)
                .Where(r => string.IsNullOrEmpty(nameFilter) || (r.User.LastName ?? string.Empty).StartsWith(nameFilter, System.StringComparison.OrdinalIgnoreCase))
                .GroupBy(r => r.Id).Select(g => g.First())
                .OrderBy(r => r.User.LastName);
        }

        // where the response stands: whose step it is at
        private static string Level(Response response, List<WorkflowStep> steps)
        {
            if (Workflow.IsCompleted(response))
            {
                // A completed response reports "Completed" whatever its position.
                return "Completed";
            }

            var step = steps.FirstOrDefault(s => s.Position == Workflow.Position(response));
            // No step at the current position gives an empty level; position 1 reads "Faculty",
            // and later steps show the step user's name.
            return step == null ? string.Empty : step.Position == 1 ? "Faculty" : step.StepUser.DisplayName;
        }
    }
}
