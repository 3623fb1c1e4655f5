/*
 * Drives the consent module's Web API against an in-process site, as an administrator except in
 * the mail test. Each test reads a template's questions, changes the returned QuestionListModel
 * and posts the whole list back through ConsentSite.Save. It then reads again through Questions,
 * so every assertion sees what the server stored, not the locally edited list. AddPictures is the
 * common first step: it gives template 1 one mandatory question with a heading and a text in LCIDs
 * 1030 and 1033. The mail test replaces Global_asax's static mail and domain account lists, which
 * is one reason the class sits in the Global_asax collection, whose classes xUnit does not run in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dallefen.ConsentGenerator;
using Xunit;
using static Dallefen.ConsentGenerator.ConsentModel;

namespace FenvoRo.Tests.Consent
{
    // The consent module's jobs through the site's Web API (api/{action}), as the module calls it with the token of a
    // logged-in administrator: list the templates, add a question in two languages, copy one, edit, delete, save.
    [Collection("Global_asax")]
    public class ConsentJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own ConsentSite with
        /// its own TestDatabase, seeded with the two templates and languages and holding no
        /// questions.
        /// </summary>
        private readonly ConsentSite site = new ConsentSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Answers the template's questions together with their headings and texts. These come as
        /// three lists in QuestionListModel, tied together by TemplateQuestionId and, for headings
        /// and texts, by LanguageID.
        /// </summary>
        private async Task<QuestionListModel> Questions(int templateId) =>
            await ConsentSite.Get<QuestionListModel>(site.Client(AccessLevel.Admin), "api/GetTemplateQuestions?id=" + templateId);

        private async Task AddPictures(int templateId)
        {
            // The fetched list is posted back whole, so any questions the template already has are
            // saved again alongside the new one.
            var list = await Questions(templateId);
            // The id -1 marks the question as new. Its headings and texts carry the same -1, and
            // after saving they are found under the positive id the server gives the question.
            ConsentSite.AddNew(list, templateId, -1, true, (1030, "Billeder", "Må skolen bruge billeder af dig?"), (1033, "Pictures", "May the school use pictures of you?"));
            await ConsentSite.Save(site.Client(AccessLevel.Admin), list);
        }

        [Fact]
        public async Task Lists_the_templates()
        {
            var templates = await ConsentSite.Get<List<TemplatesModel>>(site.Client(AccessLevel.Admin), "api/GetTemplates");

            // The expected strings join Number and Template (1 and HF give "1 HF"), in the order
            // the site seeds them.
            Assert.Equal(new[] { "1 HF", "2 STX" }, templates.Select(t => t.Number + " " + t.Template));
        }

        [Fact]
        public async Task Adds_a_question_in_two_languages()
        {
            await AddPictures(1);

            var list = await Questions(1);
            var question = Assert.Single(list.Questions);
            // A positive id shows the server replaced the temporary -1.
            Assert.True(question.TemplateQuestionId > 0);
            Assert.True(question.IsMandatory);
            // Heading looks the heading up by the question's stored id and the LCID. Single throws
            // if that language has no heading or more than one.
            Assert.Equal("Billeder", ConsentSite.Heading(list, question, 1030));
            Assert.Equal("Pictures", ConsentSite.Heading(list, question, 1033));
            Assert.Equal("May the school use pictures of you?", list.QuestionsText.Single(t => t.LanguageID == 1033).QuestionText);
        }

        [Fact]
        public async Task Copies_a_question_of_another_template_as_a_new_question()
        {
            await AddPictures(1);
            var source = await Questions(1);
            var target = await Questions(2);
            var copied = source.Questions.Single();
            // The copy is built on the client: each source heading is paired with the source text
            // of the same LanguageID and added to template 2 under the temporary id -1.
            ConsentSite.AddNew(target, 2, -1, copied.IsMandatory,
                source.QuestionsHeading.Select(h => (h.LanguageID, h.QuestionHeading, source.QuestionsText.Single(t => t.LanguageID == h.LanguageID).QuestionText)).ToArray());

            await ConsentSite.Save(site.Client(AccessLevel.Admin), target);

            var copy = Assert.Single((await Questions(2)).Questions);
            // The copy has its own id, so saving inserted a row rather than reusing the source
            // question.
            Assert.NotEqual(copied.TemplateQuestionId, copy.TemplateQuestionId);
            Assert.Equal("Pictures", ConsentSite.Heading(await Questions(2), copy, 1033));
            // The source template still holds its question, so copying did not move it.
            Assert.Single((await Questions(1)).Questions);
        }

        [Fact]
        public async Task Edits_a_question_in_place()
        {
            await AddPictures(1);
            var list = await Questions(1);
            // The edits are made on the fetched list, which keeps the question's positive id; that
            // is what makes the save update rather than insert.
            list.QuestionsHeading.Single(h => h.LanguageID == 1033).QuestionHeading = "Photos";
            list.Questions.Single().IsMandatory = false;

            await ConsentSite.Save(site.Client(AccessLevel.Admin), list);

            var edited = await Questions(1);
            var question = Assert.Single(edited.Questions);
            Assert.Equal(list.Questions.Single().TemplateQuestionId, question.TemplateQuestionId);
            Assert.False(question.IsMandatory);
            Assert.Equal("Photos", ConsentSite.Heading(edited, question, 1033));
            // Two headings remain, so the edited 1033 heading replaced its row instead of adding a
            // third.
            Assert.Equal(2, edited.QuestionsHeading.Count);
        }

        [Fact]
        public async Task Deletes_a_question()
        {
            await AddPictures(1);
            var list = await Questions(1);
            // Deleting is a flag on the posted question, not a separate call.
            list.Questions.Single().IsDeleted = true;

            // The answer counts the questions saved, and the flagged one is not among them, so it
            // is 0.
            Assert.Equal(0, await ConsentSite.Save(site.Client(AccessLevel.Admin), list));

            Assert.Empty((await Questions(1)).Questions);
        }

        [Fact]
        public async Task Saves_all_pending_changes_at_once()
        {
            await AddPictures(1);
            var list = await Questions(1);
            list.Questions.Single().IsMandatory = false;
            // One post carries both the edit of the stored question and a new one with -1.
            ConsentSite.AddNew(list, 1, -1, false, (1030, "Nyhedsbrev", "Vil du have nyhedsbrevet?"), (1033, "Newsletter", "Do you want the newsletter?"));

            Assert.Equal(2, await ConsentSite.Save(site.Client(AccessLevel.Admin), list));

            var saved = await Questions(1);
            // The stored question is expected before the new one.
            Assert.Equal(new[] { "Pictures", "Newsletter" }, saved.Questions.Select(q => ConsentSite.Heading(saved, q, 1033)));
            Assert.All(saved.Questions, q => Assert.False(q.IsMandatory));
        }

        [Fact]
        public async Task A_students_answers_go_by_mail_through_the_mail_account_the_site_loads_at_its_start()
        {
            await AddPictures(1);
            var question = (await Questions(1)).Questions.Single();
            // a mail account that is no domain's, its server a pickup folder
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "consent-mail-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            // The folder path is stored as the mail server, so the sent message should appear as a
            // file in it.
            site.Db.Execute("INSERT INTO MailAccounts (MailServer, MailServerUserName, MailServerPassword, MailAccountFrom) VALUES ('" + folder + "', '', '', 'ums@school.test');");
            Global_asax.domainAccounts = new List<ELDANOR.Common.DomainAccount>();
            // Mail accounts are read when the site starts, so the test clears the domain accounts
            // and reloads the mail accounts itself to pick up the new row.
            Global_asax.mailAccounts = Global_asax.LoadMailAccounts();
            try
            {
                var answers = new QuestionListModel();
                // The student's answer: true for the one true/false question.
                answers.Questions.Add(new QuestionsModel { TemplateQuestionId = question.TemplateQuestionId, TemplateId = 1, IsTrueFalse = true, TrueFalseAnswer = true });
                // The student's user name given to the client is what the message is later
                // expected to be addressed to.
                var response = await site.Client(AccessLevel.Student, "student1@school.test").PostAsync("api/SaveStudentQuestions",
                    new System.Net.Http.StringContent(System.Text.Json.JsonSerializer.Serialize(answers), System.Text.Encoding.UTF8, "application/json"));
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);

                // Exactly one file must be in the folder: the one message, from the account's
                // sender to the student.
                string mail = System.IO.File.ReadAllText(Assert.Single(System.IO.Directory.GetFiles(folder)));
                Assert.Contains("From: ums@school.test", mail);
                Assert.Contains("To: student1@school.test", mail);
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task Answers_the_users_access_level_as_a_number_and_the_languages_with_the_users_own_first()
        {
            // GetUserInfo answers the level as a bare number, and the teacher level comes back as
            // "1".
            Assert.Equal("1", await (await site.Client(AccessLevel.Teacher).GetAsync("api/GetUserInfo")).Content.ReadAsStringAsync());
            // Once admin1 has a language in this table, the expected order is 1033 then 1030, the
            // reverse of the seed order.
            site.Db.Execute("INSERT INTO ActivitiesSMSPhoneNumbers (UserName, Language) VALUES ('admin1', 1)");

            var languages = await ConsentSite.Get<List<Dictionary<string, object>>>(site.Client(AccessLevel.Admin), "api/GetLanguages");

            Assert.Equal(new[] { "1033 en-US", "1030 da-DK" }, languages.Select(l => l["LCID"] + " " + l["Culture"]));
        }
    }
}
