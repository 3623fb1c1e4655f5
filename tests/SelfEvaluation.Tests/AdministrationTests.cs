/*
 * Exercises the administration and assessment plugins against data built in one session per test.
 * Each test opens the session with Site.Request and creates departments, divisions, users,
 * evaluations, workflows and responses with the Data helpers. It then flushes the pending changes,
 * calls plugin methods and checks what they report. The session is disposed at the end of each
 * using block. Roles are passed as plain strings, and users are told apart in the assertions by Id
 * or DisplayName.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.ValueTypes;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class AdministrationTests
    {
        [Fact]
        public void AWorkflowIsRebuiltFromDelegateChiefAndChairAndAResponseIsMadeForTheActiveTemplate()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var division = Data.Division(session, department);
                var chair = Data.User(session, "Department Chair", department);
                var chief = Data.User(session, "Division Chief", department, division);
                var assistant = Data.User(session, "Faculty", department);
                var owner = Data.User(session, "Faculty", department, division);
                // The owner's primary delegate is the assistant, who is expected to take the
                // second workflow step.
                owner.PrimaryDelegate = assistant;
                var evaluation = Data.Evaluation(session, department);
                session.Flush();
                var administration = new AdministrationPlugin();

                // Rebuilt by the chair for the owner; ordered by Position, the steps must run
                // owner, delegate, the chief of the owner's division, then the department chair.
                administration.RebuildWorkflowsForUser(chair, owner);
                var steps = new WorkflowStepRepository().GetWorkflowStepsForUser(owner.Id).OrderBy(s => s.Position).Select(s => s.StepUser.Id);
                Assert.Equal(new[] { owner.Id, assistant.Id, chief.Id, chair.Id }, steps);

                // The sync is expected to create one response for the department's evaluation,
                // with the status Not Started.
                administration.SyncResponsesForUser(owner);
                var response = new ResponseRepository().GetResponsesForUser(owner.Id).Single();
                Assert.Equal(evaluation.Id, response.Evaluation.Id);
                Assert.Equal("Not Started", response.Status);

                // Changed on the object only, without a flush; the plugin is handed the object,
                // and the next sync is expected to leave no response.
                owner.EvaluationRequired = "No";
                administration.SyncResponsesForUser(owner);
                Assert.Empty(new ResponseRepository().GetResponsesForUser(owner.Id));
            }
        }

        [Fact]
        public void RemindersReportUsersWithoutAUsableAddress()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                // The system administrator sends the reminders; the department has one evaluation
                // and three faculty users with responses.
                var sysadmin = Data.User(session, "System Administrator", department);
                var evaluation = Data.Evaluation(session, department);
                var noMail = Data.User(session, "Faculty", department);
                // An empty address is expected to be reported as Missing and an unparseable one as
                // Malformed.
                noMail.Email = "";
                var badMail = Data.User(session, "Faculty", department);
                badMail.Email = "not an address";
                var submitted = Data.User(session, "Faculty", department);
                foreach (var user in new[] { noMail, badMail })
                {
                    Data.Response(session, evaluation, user);
                }
                // The response made with the value 2 gets no reminder. The results hold only the
                // two users without usable addresses, so neither this user nor the sysadmin, who
                // has no response, is counted.
                Data.Response(session, evaluation, submitted, 2);
                session.Flush();

                var results = new AdministrationPlugin().SendReminderToSubmitters(sysadmin, department.Id, null, null, "Dear {name}");

                Assert.Equal(2, results.Count);
                Assert.Equal(SendEmailStatus.Missing, results.Single(r => r.User.Id == noMail.Id).Status);
                Assert.Equal(SendEmailStatus.Malformed, results.Single(r => r.User.Id == badMail.Id).Status);
            }
        }

        [Fact]
        public void UserCountsAndWorkflowProgressPlaceEachUserInHisUnits()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var cardiology = Data.Division(session, department);
                var oncology = Data.Division(session, department);
                var sysadmin = Data.User(session, "System Administrator", department);
                var chair = Data.User(session, "Department Chair", department);
                var owner = Data.User(session, "Faculty", department, cardiology);
                // The owner's secondary division places him in a second unit.
                owner.SecondaryDivision = oncology;
                var started = Data.User(session, "Faculty", department, cardiology);
                Data.Workflow(session, owner, chair);
                Data.Workflow(session, started, chair);
                // The evaluation for year 2032 is the one the progress report below filters on.
                var evaluation = Data.Evaluation(session, department, 2032);
                Data.Response(session, evaluation, owner, 2);
                Data.Response(session, evaluation, started, 1);
                session.Flush();
                var administration = new AdministrationPlugin();

                // With the fifth argument false, the owner appears once per division, one row
                // being for oncology; with it true, he appears once.
                var counts = administration.GetUserCountReportItems(sysadmin, department.Id, null, null, false, null);
                Assert.Equal(2, counts.Count(c => c.UserDisplayName == owner.DisplayName));
                Assert.Contains(counts, c => c.UserDisplayName == owner.DisplayName && c.DivisionId == oncology.Id);
                Assert.Single(administration.GetUserCountReportItems(sysadmin, department.Id, null, null, true, null), c => c.UserDisplayName == owner.DisplayName);
                // A new department made here has no users, so the chair gets no rows for it.
                Assert.Empty(administration.GetUserCountReportItems(chair, Data.Department(session).Id, null, null, false, null));

                // The owner's response, made with 2, is shown at the chair's step of his workflow;
                // the one made with 1 reads Started.
                var progress = administration.GetWorkflowProgressReportItems(sysadmin, department.Id, null, null, null, false, 2032);
                Assert.Equal("At Department Chair", progress.Single(p => p.UserDisplayName == owner.DisplayName).Position);
                Assert.Equal("Started", progress.Single(p => p.UserDisplayName == started.DisplayName).Position);
            }
        }

        [Fact]
        public void QuantifiableAndCustomReportsCountTheAnswers()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var sysadmin = Data.User(session, "System Administrator", department);
                var evaluation = Data.Evaluation(session, department);
                // One drop-down question with two active choices, attached to the evaluation and
                // saved with it.
                var question = new DropDownObject { Evaluation = evaluation, ObjectKey = "rank", Position = 1 };
                question.Field = new DropDownField { FormObject = question, Key = "rank" };
                var professor = new Choice { Field = question.Field, Text = "Professor", Active = true };
                var lecturer = new Choice { Field = question.Field, Text = "Lecturer", Active = true };
                question.Field.Choices.Add(professor);
                question.Field.Choices.Add(lecturer);
                evaluation.FormObjects.Add(question);
                session.Save(evaluation);

                var users = new List<User>();
                // Three faculty users answer Professor, Professor and Lecturer, each value holding
                // the choice and its text.
                foreach (var choice in new[] { professor, professor, lecturer })
                {
                    var user = Data.User(session, "Faculty", department);
                    var response = Data.Response(session, evaluation, user);
                    response.AddResponseValue(new ResponseValue { Evaluation = evaluation, Object = question, Field = question.Field, Choice = choice, StringValue = choice.Text });
                    users.Add(user);
                }
                session.Flush();
                var administration = new AdministrationPlugin();

                // Two of the rows carry the answer Professor, and every row reports all 3
                // responses of the department.
                var items = administration.GetQuantifiableQuestionsReportItems(sysadmin, department.Id, null, null, false, new List<int> { question.Id });
                Assert.Equal(2, items.Count(i => i.AnswerString == "Professor"));
                Assert.All(items, i => Assert.Equal(3, i.DepartmentResponseCount));

                // A single expression without brackets or boolean operator matches only the third
                // user, the one who chose Lecturer.
                var lecturers = administration.GetCustomReportItems(sysadmin, department.Id, null, null, false, new List<CustomReportQueryExpression>
                {
                    new CustomReportQueryExpression { FormObjectId = question.Id, ComparisonOperator = "=", ChoiceId = lecturer.Id }
                });
                Assert.Equal(users[2].DisplayName, lecturers.Single().UserDisplayName);

                // (rank = Professor AND last name = the first user's) OR rank = Lecturer
                var either = administration.GetCustomReportItems(sysadmin, department.Id, null, null, false, new List<CustomReportQueryExpression>
                {
                    new CustomReportQueryExpression { OpenBracket = true, FormObjectId = question.Id, ComparisonOperator = "=", ChoiceId = professor.Id, BooleanOperator = "AND" },
                    new CustomReportQueryExpression { Scope = "User", UserField = "LastName", ComparisonOperator = "=", StringValue = users[0].LastName, CloseBracket = true, BooleanOperator = "OR" },
                    new CustomReportQueryExpression { FormObjectId = question.Id, ComparisonOperator = "=", ChoiceId = lecturer.Id }
                });
                // The second user also chose Professor but is expected to fail the last-name test,
                // which relies on Data.User giving the users different last names. Both sides are
                // sorted so the order does not matter.
                Assert.Equal(new[] { users[0].DisplayName, users[2].DisplayName }.OrderBy(n => n), either.Select(i => i.UserDisplayName).OrderBy(n => n));
            }
        }

        [Fact]
        public void AReviewerSeesTheAssessmentsUpToHisStep()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var chief = Data.User(session, "Division Chief", department);
                var chair = Data.User(session, "Department Chair", department);
                // Workflow owner, chief, chair; each reviewer is expected to see the assessments
                // from steps up to and including his own.
                Data.Workflow(session, owner, chief, chair);
                var response = Data.Response(session, Data.Evaluation(session, department), owner, 3);
                session.Save(new Assessment { Response = response, User = chief, AnswerToQuestion03 = "good" });
                session.Save(new Assessment { Response = response, User = chair, AnswerToQuestion03 = "agree" });
                session.Flush();
                var assessments = new AssessmentsPlugin();

                // The chief sees only his own assessment, while the chair sees both.
                Assert.Equal("good", assessments.GetAssessmentsVisibleByUser(response, chief).Single().AnswerToQuestion03);
                Assert.Equal(2, assessments.GetAssessmentsVisibleByUser(response, chair).Count);
                // The owner has no stored assessment, so a new one comes back: Id 0 shows it was
                // never saved, and Question03 is already filled in.
                var fresh = assessments.GetAssessmentOfResponseFromUser(response, owner);
                Assert.Equal(0, fresh.Id);
                Assert.NotNull(fresh.Question03);
            }
        }
    }
}
