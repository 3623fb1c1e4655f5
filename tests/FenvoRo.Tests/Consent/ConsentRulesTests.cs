/*
 * Checks the rules the consent jobs rest on. ConsentGenerator.GetAccessLevel and HasAccess are
 * called directly; refusals, id assignment and master links are tested through a ConsentSite's Web
 * API. The theory's data shows that the levels are not a plain ladder: ViewAll meets the ViewAll
 * requirement but not the Student one, while Teacher meets Student. Saved questions are checked
 * for distinct ids, texts kept with their own question, and the MasterQuestionId of -1 that marks
 * a master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dallefen.ConsentGenerator;
using ELDANOR.Data.Models;
using Xunit;
using static Dallefen.ConsentGenerator.ConsentModel;

namespace FenvoRo.Tests.Consent
{
    // The rules the consent jobs rest on: who may do what (the generator's access levels, the token), and how saved
    // questions are linked to their texts, templates and master questions.
    [Collection("Global_asax")]
    public class ConsentRulesTests : IDisposable
    {
        /// <summary>
        /// A fresh site and database for each test, as xUnit builds a new instance per test.
        /// </summary>
        private readonly ConsentSite site = new ConsentSite();

        public void Dispose() => site.Dispose();

        [Fact]
        public void The_access_level_comes_from_the_consent_groups_before_the_users_types()
        {
            var teacher = new List<ELDANOR.Common.UserTypes> { ELDANOR.Common.UserTypes.Teacher };

            // The consent group flags outrank user types: Admin wins even with ViewAll set, and
            // ViewAll wins over the teacher type.
            Assert.Equal(AccessLevel.Admin, ConsentGenerator.GetAccessLevel(new UserVariables { ConsentAdmin = true, ConsentViewAll = true, UserTypes = teacher }));
            Assert.Equal(AccessLevel.ViewAll, ConsentGenerator.GetAccessLevel(new UserVariables { ConsentViewAll = true, UserTypes = teacher }));
            Assert.Equal(AccessLevel.Teacher, ConsentGenerator.GetAccessLevel(new UserVariables { UserTypes = teacher }));
            Assert.Equal(AccessLevel.Student, ConsentGenerator.GetAccessLevel(new UserVariables { UserTypes = new List<ELDANOR.Common.UserTypes> { ELDANOR.Common.UserTypes.Student } }));
            // No user types and a null user both fall to Student, the lowest level.
            Assert.Equal(AccessLevel.Student, ConsentGenerator.GetAccessLevel(new UserVariables()));
            Assert.Equal(AccessLevel.Student, ConsentGenerator.GetAccessLevel(null));
        }

        [Theory]
        [InlineData(AccessLevel.Admin, "Admin")]
        [InlineData(AccessLevel.ViewAll, "Admin ViewAll Teacher")]
        [InlineData(AccessLevel.Teacher, "Admin Teacher")]
        [InlineData(AccessLevel.Student, "Admin Teacher Student")]
        public void Each_required_level_is_met_by_the_levels_above_it(AccessLevel required, string allowed)
        {
            // The levels are listed out of rank, and both sides are sorted before comparing, so
            // only which levels pass counts.
            var levels = new[] { AccessLevel.Admin, AccessLevel.Teacher, AccessLevel.ViewAll, AccessLevel.Student };

            // For example, with ViewAll required, Admin, ViewAll and Teacher pass and Student
            // fails. With Student required, ViewAll fails.
            Assert.Equal(allowed.Split(' ').OrderBy(x => x), levels.Where(l => ConsentGenerator.HasAccess(required, l)).Select(l => l.ToString()).OrderBy(x => x));
        }

        [Fact]
        public async Task Only_an_administrator_may_save_and_a_student_may_not_list_templates()
        {
            var list = new QuestionListModel();
            // A valid new question, so a refusal can come only from the caller's level.
            ConsentSite.AddNew(list, 1, -1, false, (1030, "Billeder", "Må vi?"));

            foreach (var level in new[] { AccessLevel.Teacher, AccessLevel.ViewAll, AccessLevel.Student })
            {
                var response = await site.Client(level).PostAsync("api/LinkQuestionWithTemplate", new System.Net.Http.StringContent(System.Text.Json.JsonSerializer.Serialize(list)));
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
            // Listing templates is refused to Student but allowed to ViewAll.
            Assert.Equal(HttpStatusCode.Unauthorized, (await site.Client(AccessLevel.Student).GetAsync("api/GetTemplates")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await site.Client(AccessLevel.ViewAll).GetAsync("api/GetTemplates")).StatusCode);
            // Template 1 is still empty, so none of the refused posts stored anything.
            Assert.Empty((await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetTemplateQuestions?id=1")).Questions);
        }

        [Fact]
        public async Task A_request_without_a_token_of_this_site_or_with_an_expired_one_is_refused()
        {
            var foreign = site.Anonymous();
            // A valid token with one character appended no longer passes the site's check.
            foreign.DefaultRequestHeaders.Add("Ums-Token", AbsenceTokenManager.GenerateToken("admin1", "SCHOOL", 0, DateTime.Now, DateTime.Now.AddDays(1), "x") + "x");
            var expired = site.Anonymous();
            // This token's validity ended a day before the request.
            expired.DefaultRequestHeaders.Add("Ums-Token", AbsenceTokenManager.GenerateToken("admin1", "SCHOOL", 0, DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1), "x"));

            // No token at all, an altered one and an expired one must all be refused, on a call
            // that answers any level that passes.
            foreach (var client in new[] { site.Anonymous(), foreign, expired })
            {
                Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/GetUserInfo")).StatusCode);
            }
        }

        [Fact]
        public async Task New_questions_get_their_own_ids_and_each_keeps_its_own_texts()
        {
            var list = new QuestionListModel();
            ConsentSite.AddNew(list, 1, -1, true, (1030, "Billeder", "Billeder?"), (1033, "Pictures", "Pictures?"));
            // Each new question in one post needs its own temporary id, here -1 and -2, or its
            // headings and texts could not be told apart.
            ConsentSite.AddNew(list, 1, -2, false, (1030, "Nyhedsbrev", "Nyhedsbrev?"), (1033, "Newsletter", "Newsletter?"));

            Assert.Equal(2, await ConsentSite.Save(site.Client(AccessLevel.Admin), list));

            var saved = await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetTemplateQuestions?id=1");
            Assert.Equal(2, saved.Questions.Select(q => q.TemplateQuestionId).Distinct().Count());
            Assert.Equal(new[] { "Billeder Pictures", "Nyhedsbrev Newsletter" },
                saved.Questions.Select(q => ConsentSite.Heading(saved, q, 1030) + " " + ConsentSite.Heading(saved, q, 1033)));
            Assert.Equal(new[] { true, false }, saved.Questions.Select(q => q.IsMandatory));
            // Each text starts with its own question's heading in its language ("Pictures?" starts
            // with "Pictures"). This shows the texts were moved to the right new ids.
            Assert.All(saved.QuestionsText, t => Assert.StartsWith(ConsentSite.Heading(saved, saved.Questions.Single(q => q.TemplateQuestionId == t.TemplateQuestionId), t.LanguageID), t.QuestionText));
        }

        [Fact]
        public async Task A_question_saved_without_a_master_is_a_master_question_and_one_linked_to_a_master_is_not()
        {
            var list = new QuestionListModel();
            // AddNew sets MasterQuestionId to -1, which the server keeps for a question with no
            // master.
            ConsentSite.AddNew(list, 1, -1, false, (1033, "Pictures", "Pictures?"));
            await ConsentSite.Save(site.Client(AccessLevel.Admin), list);
            var master = (await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetTemplateQuestions?id=1")).Questions.Single();
            var linked = new QuestionListModel();
            ConsentSite.AddNew(linked, 2, -1, false, (1033, "Pictures", "Pictures?"));
            // The link is set before saving, using the stored id of the question saved first.
            linked.Questions.Single().MasterQuestionId = master.TemplateQuestionId;
            await ConsentSite.Save(site.Client(AccessLevel.Admin), linked);

            var masters = await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetMasterQuestions");
            var copy = (await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetTemplateQuestions?id=2")).Questions.Single();

            Assert.Equal(-1, master.MasterQuestionId);
            Assert.Equal(master.TemplateQuestionId, copy.MasterQuestionId);
            // Only the unlinked question is listed as a master.
            Assert.Equal(new[] { master.TemplateQuestionId }, masters.Questions.Select(q => q.TemplateQuestionId));
        }
    }
}
