/*
 * Implements workflow upkeep, reminders and reports for self-evaluation administration. A user's
 * Primary workflow is a numbered list of step users built by Chain and rewritten by
 * RebuildWorkflowsForUser; changes to one user spread to others through
 * RebuildWorkflowsForSubordinates. SyncResponsesForUser adds or removes Not Started responses to
 * match eligibility. Reports and reminders narrow users through UsersInScope and responses through
 * ResponsesInScope. Writes run inside Workflow.Save.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// Workflows built from the organisation (delegate, subdivision chief, division chief, department chair),
    /// reminder e-mails through the mail settings of Web.config, and the administration reports.
    /// </summary>
    public class AdministrationPlugin : IAdministrationPlugin
    {
        /// <summary>
        /// Each reminder's Get and Save pair uses the same key, and saving creates the template on
        /// first use.
        /// </summary>
        private const string SubmittersTemplateKey = "ReminderToSubmitters";
        private const string ReviewersTemplateKey = "ReminderToReviewers";

        /// <summary>
        /// Returns the department's Department Chairs, plus Division or Subdivision Chiefs of the
        /// given unit, plus CanBeLinkedUser users, sorted by last name. A null unit id admits every
        /// chief of that kind. Example: divisionId 4 drops a Division Chief of division 7 unless he
        /// has CanBeLinkedUser. A null userId excludes no one, because an id never equals null.
        /// </summary>
        public List<User> GetPossibleSuperiors(int? departmentId, int? divisionId, int? subdivisionId, int? userId)
        {
            return new UserRepository().GetAll(departmentId, null, null, null)
                .Where(u => u.Id != userId)
                .Where(u => u.UserType == "Department Chair"
                    || (u.UserType == "Division Chief" && (divisionId == null || (u.PrimaryDivision != null && u.PrimaryDivision.Id == divisionId)))
                    || (u.UserType == "Subdivision Chief" && (subdivisionId == null || (u.PrimarySubdivision != null && u.PrimarySubdivision.Id == subdivisionId)))
                    || u.CanBeLinkedUser)
                .OrderBy(u => u.LastName).ToList();
        }

        /// <summary>
        /// Replaces the Primary workflow with the current chain, numbered from 1, and saves the
        /// user. Example: a chain of submitter, delegate and chair gives positions 1, 2 and 3, so
        /// the first reviewer is at position 2.
        /// </summary>
        public void RebuildWorkflowsForUser(User userMakingChange, User userBeingChanged)
        {
            Workflow.Save(() =>
            {
                // The stored steps are deleted and the loaded list is emptied as well, so the user
                // keeps only the steps added below.
                new WorkflowStepRepository().DeleteAllForUser(userBeingChanged.Id, "Primary");
                userBeingChanged.WorkflowSteps.Clear();
                var position = 1;
                foreach (var stepUser in Chain(userBeingChanged))
                {
                    userBeingChanged.WorkflowSteps.Add(new WorkflowStep { WorkflowType = "Primary", WorkflowUser = userBeingChanged, StepUser = stepUser, Position = position++ });
                }
                new UserRepository().Save(userBeingChanged);
            });
        }

        /// <summary>
        /// Rebuilds every other user in the same department who has the changed user among his
        /// current steps or would have him in a fresh chain. Checking both catches chains he leaves
        /// and chains he joins. A user without a department changes nothing, and each rebuild saves
        /// on its own.
        /// </summary>
        public void RebuildWorkflowsForSubordinates(User userMakingChange, User userBeingChanged)
        {
            if (userBeingChanged.Department == null)
            {
                return;
            }

            foreach (var user in new UserRepository().GetUsersInDepartment(userBeingChanged.Department.Id).Where(u => u.Id != userBeingChanged.Id))
            {
                if (user.WorkflowSteps.Any(s => s.StepUser.Id == userBeingChanged.Id) || Chain(user).Any(s => s.Id == userBeingChanged.Id))
                {
                    RebuildWorkflowsForUser(userMakingChange, user);
                }
            }
        }

        /// <summary>
        /// Nothing moves unless both the previous delegate id and a new delegate are set, so
        /// clearing a delegate moves no task.
        /// </summary>
        public void ReassignWorkflowTasksOnPrimaryDelegateChange(User userMakingChange, User userBeingChanged, int? previousPrimaryDelegateId)
        {
            if (previousPrimaryDelegateId == null || userBeingChanged.PrimaryDelegate == null)
            {
                return;
            }

            Workflow.Save(() =>
            {
                var responses = new ResponseRepository();
                foreach (var response in responses.GetResponsesForUser(userBeingChanged.Id))
                {
                    // Only uncompleted tasks addressed to the old delegate move; a null task list
                    // counts as empty. Every response is saved, whether or not a task moved.
                    foreach (var task in (response.WorkflowTasks ?? new List<WorkflowTask>()).Where(t => t.CompletedOn == null && t.ToUser != null && t.ToUser.Id == previousPrimaryDelegateId))
                    {
                        task.ToUser = userBeingChanged.PrimaryDelegate;
                    }
                    responses.Save(response);
                }
            });
        }

        // a Not Started primary response in each active evaluation of the user's department, as activating an evaluation makes them
        public void SyncResponsesForUser(User user)
        {
            // Without a department no evaluation can match, so nothing is created or removed.
            if (user.Department == null)
            {
                return;
            }

            var now = DateTime.Now;
            // Eligibility needs all of these: a role that submits, no AlterEgo, no inactive date
            // at or before now, EvaluationRequired exactly "Yes", and more than one loaded
            // workflow step, meaning at least one reviewer. Rebuild the workflow first when the
            // chain changes.
            var eligible = RoleSettings.For(user.UserType).WorkflowRights.SubmitsResponse
                && user.AlterEgo == null
                && (!user.HospitalInactiveDate.HasValue || user.HospitalInactiveDate > now)
                && (!user.MedicalSchoolInactiveDate.HasValue || user.MedicalSchoolInactiveDate > now)
                && user.EvaluationRequired == "Yes"
                && user.WorkflowSteps.Count > 1;

            Workflow.Save(() =>
            {
                var responses = new ResponseRepository();
                var own = responses.GetResponsesForUser(user.Id);
                // Only Active evaluations of the user's review type count. An evaluation tied to a
                // division counts only if it is the user's primary division.
                foreach (var evaluation in new EvaluationRepository().EvaluationsForDepartment(user.Department.Id)
                    .Where(e => e.Status == "Active" && e.ReviewType == user.ReviewType
                        && (e.Division == null || (user.PrimaryDivision != null && e.Division.Id == user.PrimaryDivision.Id))))
                {
                    // Only the Primary response is matched; a Secondary one neither blocks
                    // creation nor gets removed.
                    var response = own.FirstOrDefault(r => r.Evaluation.Id == evaluation.Id && r.ResponseType == "Primary");
                    if (eligible && response == null)
                    {
                        // The response starts at position 1 with the Submit task and copies the
                        // user's current titles, dates and unit names; a missing unit is stored as
                        // an empty string.
                        responses.Save(new Response
                        {
                            Evaluation = evaluation,
                            User = user,
                            Status = "Not Started",
                            ResponseType = "Primary",
                            WorkflowPosition = 1,
                            WorkflowTask = "Submit",
                            HospitalTitle = user.HmsRank,
                            MedicalSchoolTitle = user.FullMedicalSchoolTitle,
                            Department = user.Department.Name,
                            Division = user.PrimaryDivision != null ? user.PrimaryDivision.Name : string.Empty,
                            Subdivision = user.PrimarySubdivision != null ? user.PrimarySubdivision.Name : string.Empty,
                            HospitalEffectiveDate = user.HospitalEffectiveDate,
                            HospitalInactiveDate = user.HospitalInactiveDate,
                            MedicalSchoolEffectiveDate = user.MedicalSchoolEffectiveDate,
                            MedicalSchoolInactiveDate = user.MedicalSchoolInactiveDate,
                            YearsInRank = user.YearsInRank
                        });
                    }
                    else if (!eligible && response != null && response.Status == "Not Started")
                    {
                        // Only a response still Not Started is removed, so work already begun
                        // survives loss of eligibility.
                        responses.Delete(response);
                    }
                }
            });
        }

        public string GetReminderToSubmittersTemplate()
        {
            return GetTemplate(SubmittersTemplateKey);
        }

        public void SaveReminderToSubmittersTemplate(string bodyTemplateText)
        {
            SaveTemplate(SubmittersTemplateKey, bodyTemplateText);
        }

        // the owners of responses not yet submitted
        public List<SendEmailResult> SendReminderToSubmitters(User user, int? departmentId, int? divisionId, int? subdivisionId, string bodyTemplate)
        {
            // Responses still at position 1 and not completed are with their owner, who is
            // reminded. Send keeps one entry per user, so each owner gets one mail.
            var recipients = ResponsesInScope(user, departmentId, divisionId, subdivisionId, true)
                .Where(r => !Workflow.IsCompleted(r) && Workflow.Position(r) == 1)
                .Select(r => r.User);
            return Send(recipients, "Self-evaluation reminder", bodyTemplate);
        }

        public string GetReminderToReviewersTemplate()
        {
            return GetTemplate(ReviewersTemplateKey);
        }

        public void SaveReminderToReviewersTemplate(string bodyTemplateText)
        {
            SaveTemplate(ReviewersTemplateKey, bodyTemplateText);
        }

        // the users at whose review step a response waits
        public List<SendEmailResult> SendReminderToReviewers(User user, int? departmentId, int? divisionId, int? subdivisionId, string bodyTemplate)
        {
            // A response past position 1 waits at the step with the same position, and that step's
            // user is reminded. A response with no matching step is skipped.
            var recipients = ResponsesInScope(user, departmentId, divisionId, subdivisionId, true)
                .Where(r => !Workflow.IsCompleted(r) && Workflow.Position(r) > 1)
                .Select(r => Workflow.Steps(r).FirstOrDefault(s => s.Position == Workflow.Position(r)))
                .Where(s => s != null)
                .Select(s => s.StepUser);
            return Send(recipients, "Self-evaluations waiting for your review", bodyTemplate);
        }

        public List<LookupListItem<int>> GetReportYearFilterValues(User user)
        {
            // Takes the distinct years of evaluations that have one, newest first, and marks the
            // newest as the default. With no years the list is empty.
            var years = new EvaluationRepository().GetAll().Where(e => e.Year.HasValue).Select(e => e.Year.Value).Distinct().OrderByDescending(y => y).ToList();
            return years.Select((y, i) => new LookupListItem<int> { Text = y.ToString(), Value = y, IsDefault = i == 0 }).ToList();
        }

        /// <summary>
        /// Adds one row per membership that passes the filter: the primary one, and the secondary
        /// one unless excluded or absent. Example: with divisionId 3, a member in primary division
        /// 2 and secondary division 3 gives one row, or none when excludeSecondary is set.
        /// </summary>
        public List<UserCountReportItem> GetUserCountReportItems(User user, int? departmentId, int? divisionId, int? subdividionId, bool excludeSecondary, string reviewType)
        {
            var items = new List<UserCountReportItem>();
            foreach (var member in UsersInScope(user, departmentId, divisionId, subdividionId).Where(u => string.IsNullOrEmpty(reviewType) || u.ReviewType == reviewType))
            {
                if (InUnit(member.Department, member.PrimaryDivision, member.PrimarySubdivision, departmentId, divisionId, subdividionId))
                {
                    items.Add(CountItem(member, member.PrimaryDivision, member.PrimarySubdivision));
                }
                if (!excludeSecondary && member.SecondaryDivision != null && InUnit(member.Department, member.SecondaryDivision, member.SecondarySubdivision, departmentId, divisionId, subdividionId))
                {
                    items.Add(CountItem(member, member.SecondaryDivision, member.SecondarySubdivision));
                }
            }
            return items;
        }

        /// <summary>
        /// A Secondary response reports the owner's secondary division and subdivision, and any
        /// other response the primary ones. An empty reviewType keeps every review type.
        /// </summary>
        public List<WorkflowProgressReportItem> GetWorkflowProgressReportItems(User user, int? departmentId, int? divisionId, int? subdividionId, string reviewType, bool excludeSecondary, int year)
        {
            return ResponsesInScope(user, departmentId, divisionId, subdividionId, !excludeSecondary)
                .Where(r => r.Evaluation.Year == year && (string.IsNullOrEmpty(reviewType) || r.Evaluation.ReviewType == reviewType))
                .Select(r =>
                {
                    var owner = r.User;
                    var secondary = r.ResponseType == "Secondary";
                    // With no step at the current position, the step user name is empty and
                    // Progress decides by status.
                    var step = Workflow.Steps(r).FirstOrDefault(s => s.Position == Workflow.Position(r));
                    return new WorkflowProgressReportItem
                    {
                        DepartmentId = owner.Department != null ? owner.Department.Id : (int?)null,
                        DivisionId = Id(secondary ? owner.SecondaryDivision : owner.PrimaryDivision),
                        SubdivisionId = Id(secondary ? owner.SecondarySubdivision : owner.PrimarySubdivision),
                        Position = Progress(r, step),
                        StepUserDisplayName = step != null ? step.StepUser.DisplayName : string.Empty,
                        UserDisplayName = owner.DisplayName,
                        EmployeeNumber = owner.EmployeeNumber,
                        ResponseType = r.ResponseType,
                        ReviewType = r.Evaluation.ReviewType,
                        PrimaryDelegateId = owner.PrimaryDelegate != null ? owner.PrimaryDelegate.Id : (int?)null,
                        PrimaryDelegateDisplayName = owner.PrimaryDelegate != null ? owner.PrimaryDelegate.DisplayName : string.Empty,
                        SecondaryDelegateId = owner.SecondaryDelegate != null ? owner.SecondaryDelegate.Id : (int?)null,
                        SecondaryDelegateDisplayName = owner.SecondaryDelegate != null ? owner.SecondaryDelegate.DisplayName : string.Empty
                    };
                }).ToList();
        }

        /// <summary>
        /// A null expression list is passed on as an empty one, and a new query is built for each
        /// response.
        /// </summary>
        public List<CustomReportItem> GetCustomReportItems(User user, int departmentId, int? divisionId, int? subdivisionId, bool excludeSecondary, List<CustomReportQueryExpression> expressions)
        {
            return ResponsesInScope(user, departmentId, divisionId, subdivisionId, !excludeSecondary)
                .Where(r => new CustomReportQuery(expressions ?? new List<CustomReportQueryExpression>()).Matches(r))
                .Select(r => new CustomReportItem { ResponseId = r.Id, UserDisplayName = r.User.DisplayName, UserEmail = r.User.Email })
                .ToList();
        }

        // one item per chosen answer of the questions, with the number of responses of each unit it counts against
        public List<QuantifiableQuestionsReportItem> GetQuantifiableQuestionsReportItems(User user, int departmentId, int? divisionId, int? subdivisionId, bool excludeSecondary, List<int> questionIds)
        {
            // Only responses answering at least one of the questions are kept, and they are the
            // base of every count below.
            var responses = ResponsesInScope(user, departmentId, divisionId, subdivisionId, !excludeSecondary)
                .Where(r => r.ResponseValues.Any(v => v.Object != null && questionIds.Contains(v.Object.Id))).ToList();

            // A unit id comes from the side matching the response type, and a missing unit gives
            // null.
            var units = responses.Select(r => new
            {
                Response = r,
                DepartmentId = r.User.Department != null ? r.User.Department.Id : (int?)null,
                DivisionId = Id(r.ResponseType == "Secondary" ? r.User.SecondaryDivision : r.User.PrimaryDivision),
                SubdivisionId = Id(r.ResponseType == "Secondary" ? r.User.SecondarySubdivision : r.User.PrimarySubdivision)
            }).ToList();

            // A value makes an item only when it has a Choice or a true BoolValue. Each count is
            // the number of kept responses with the same unit id, null included. Example: two
            // responses in division 5 and one without a division give division 5 items a count of
            // 2, and the third response's items a count of 1.
            return units.SelectMany(u => u.Response.ResponseValues
                .Where(v => v.Object != null && questionIds.Contains(v.Object.Id) && (v.Choice != null || v.BoolValue == true))
                .Select(v => new QuantifiableQuestionsReportItem
                {
                    FormObjectId = v.Object.Id,
                    FieldId = v.Field != null ? v.Field.Id : (int?)null,
                    AnswerBool = v.BoolValue == true,
                    AnswerString = v.StringValue,
                    DepartmentId = u.DepartmentId,
                    DepartmentResponseCount = units.Count(x => x.DepartmentId == u.DepartmentId),
                    DivisionId = u.DivisionId,
                    DivisionResponseCount = units.Count(x => x.DivisionId == u.DivisionId),
                    SubdivisionId = u.SubdivisionId,
                    SubdivisionResponseCount = units.Count(x => x.SubdivisionId == u.SubdivisionId)
                })).ToList();
        }

        // the reviewers above a user: his delegate, then the chiefs and the chair of his units
        private static List<User> Chain(User user)
        {
            var chain = new List<User>();
            var users = new UserRepository();
            // The user heads his own chain only when his role submits, and so takes position 1.
            if (RoleSettings.For(user.UserType).WorkflowRights.SubmitsResponse)
            {
                chain.Add(user);
            }
            if (user.PrimaryDelegate != null)
            {
                chain.Add(user.PrimaryDelegate);
            }
            if (user.Department != null)
            {
                var colleagues = users.GetUsersInDepartment(user.Department.Id);
                // A chief is not placed under chiefs of his own kind, but the other kind still
                // applies.
                if (user.PrimarySubdivision != null && user.UserType != "Subdivision Chief")
                {
                    // Every matching chief is added, so a unit with two chiefs adds two steps.
                    chain.AddRange(colleagues.Where(u => u.UserType == "Subdivision Chief" && u.PrimarySubdivision != null && u.PrimarySubdivision.Id == user.PrimarySubdivision.Id));
                }
                if (user.PrimaryDivision != null && user.UserType != "Division Chief")
                {
                    chain.AddRange(colleagues.Where(u => u.UserType == "Division Chief" && u.PrimaryDivision != null && u.PrimaryDivision.Id == user.PrimaryDivision.Id));
                }
                var chair = users.GetDepartmentChair(user.Department.Id);
                if (chair != null)
                {
                    chain.Add(chair);
                }
            }
            // Keeps the first occurrence of each id and drops the user himself anywhere except
            // index 0. Example: a submitter who is his own delegate gives [user, user, chair],
            // which becomes [user, chair].
            return chain.Where((u, i) => (u.Id != user.Id || i == 0) && chain.FindIndex(x => x.Id == u.Id) == i).ToList();
        }

        private static IEnumerable<User> UsersInScope(User user, int? departmentId, int? divisionId, int? subdivisionId)
        {
            // A System Administrator sees every user returned for the filter. Others see only
            // users Workflow.AdministersUser allows, plus, for a Department Chair, his whole
            // department.
            var members = new UserRepository().GetAll(departmentId, divisionId, subdivisionId, null);
            if (user.UserType == "System Administrator")
            {
                return members;
            }
            return members.Where(m => Workflow.AdministersUser(user, m) || (user.UserType == "Department Chair" && m.Department != null && user.Department != null && m.Department.Id == user.Department.Id));
        }

        private static IEnumerable<Response> ResponsesInScope(User user, int? departmentId, int? divisionId, int? subdivisionId, bool includeSecondary)
        {
            // Drops Secondary responses unless includeSecondary is set, checks each remaining
            // response against the filter on its own side, then removes duplicate ids. Example:
            // filtering on division 3, a user in primary division 2 and secondary division 3 keeps
            // only his Secondary response. The repository is queried each time the result is
            // enumerated.
            var responses = new ResponseRepository();
            return UsersInScope(user, departmentId, divisionId, subdivisionId)
                .SelectMany(u => responses.GetResponsesForUser(u.Id))
                .Where(r => includeSecondary || r.ResponseType != "Secondary")
                .Where(r => r.ResponseType == "Secondary"
                    ? InUnit(r.User.Department, r.User.SecondaryDivision, r.User.SecondarySubdivision, departmentId, divisionId, subdivisionId)
                    : InUnit(r.User.Department, r.User.PrimaryDivision, r.User.PrimarySubdivision, departmentId, divisionId, subdivisionId))
                .GroupBy(r => r.Id).Select(g => g.First());
        }

        private static bool InUnit(Department department, Division division, Subdivision subdivision, int? departmentId, int? divisionId, int? subdivisionId)
        {
            // A null filter id matches anything. A set id needs a unit with that id, so divisionId
            // 3 with a null division gives false.
            return (departmentId == null || (department != null && department.Id == departmentId))
                && (divisionId == null || (division != null && division.Id == divisionId))
                && (subdivisionId == null || (subdivision != null && subdivision.Id == subdivisionId));
        }

        private static UserCountReportItem CountItem(User user, Division division, Subdivision subdivision)
        {
            // The department is always the user's own; the division and subdivision are those of
            // the counted membership.
            return new UserCountReportItem
            {
                DepartmentId = user.Department != null ? user.Department.Id : (int?)null,
                DivisionId = Id(division),
                SubdivisionId = Id(subdivision),
                UserType = user.UserType,
                UserDisplayName = user.DisplayName
            };
        }

        private static int? Id(Division division)
        {
            return division != null ? division.Id : (int?)null;
        }

        private static int? Id(Subdivision subdivision)
        {
            return subdivision != null ? subdivision.Id : (int?)null;
        }

        // Not Started, Started, At Delegate, At Division Chief, At Department Chair, Completed
        private static string Progress(Response response, WorkflowStep step)
        {
            if (Workflow.IsCompleted(response))
            {
                return "Completed";
            }
            // With no step, or at position 1, the response is still with its owner, so its status
            // decides between Not Started and Started.
            if (step == null || step.Position == 1)
            {
                return response.Status == "Not Started" ? "Not Started" : "Started";
            }
            // Both chief kinds give At Division Chief. Any other step user role, not only a
            // delegate, gives At Delegate.
            switch (step.StepUser.UserType)
            {
                case "Department Chair":
                    return "At Department Chair";
                case "Division Chief":
                case "Subdivision Chief":
                    return "At Division Chief";
                default:
                    return "At Delegate";
            }
        }

        private static string GetTemplate(string key)
        {
            var template = new EmailTemplateRespository().GetByKey(key);
            // A template never saved reads as an empty string.
            return template != null ? template.Text : string.Empty;
        }

        private static void SaveTemplate(string key, string text)
        {
            Workflow.Save(() =>
            {
                var templates = new EmailTemplateRespository();
                // Updates the template with this key, or creates one when none exists.
                var template = templates.GetByKey(key) ?? new EmailTemplate { Key = key };
                template.Text = text;
                templates.Save(template);
            });
        }

        // one mail per user; {name} in the template stands for the user's name
        private static List<SendEmailResult> Send(IEnumerable<User> recipients, string subject, string bodyTemplate)
        {
            var results = new List<SendEmailResult>();
            // Keeps the first user per id, so each user gets one mail and one result.
            foreach (var recipient in recipients.GroupBy(u => u.Id).Select(g => g.First()))
            {
                var result = new SendEmailResult { User = recipient };
                // An empty or whitespace address is reported as Missing, and no mail is sent.
                if (string.IsNullOrWhiteSpace(recipient.Email))
                {
                    result.Status = SendEmailStatus.Missing;
                    results.Add(result);
                    continue;
                }

                MailAddress address;
                try
                {
                    // An address MailAddress cannot parse throws FormatException and is reported
                    // as Malformed.
                    address = new MailAddress(recipient.Email);
                }
                catch (FormatException)
                {
                    result.Status = SendEmailStatus.Malformed;
                    results.Add(result);
                    continue;
                }

                try
                {
                    using (var client = new SmtpClient())
                    using (var message = new MailMessage { Subject = subject, Body = (bodyTemplate ?? string.Empty).Replace("{name}", recipient.DisplayName), IsBodyHtml = true })
                    {
                        // Mono's SmtpClient reads the host from Web.config's mail settings but not the delivery method
                        var mailSettings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                        // Only the pickup-directory mode is copied over; any other configured
                        // method leaves the client's own setting.
                        if (mailSettings?.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                        {
                            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                            client.PickupDirectoryLocation = mailSettings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                        }
                        message.To.Add(address);
                        // A refused recipient gives Invalid and any other failure gives Error. The
                        // loop continues either way, and a null template gives an empty body.
                        client.Send(message);
                    }
                    result.Status = SendEmailStatus.Success;
                }
                catch (SmtpFailedRecipientException)
                {
                    result.Status = SendEmailStatus.Invalid;
                }
                catch (Exception)
                {
                    result.Status = SendEmailStatus.Error;
                }
                results.Add(result);
            }
            return results;
        }
    }
}
