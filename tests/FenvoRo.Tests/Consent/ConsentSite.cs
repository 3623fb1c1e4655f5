using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Dallefen.ConsentGenerator;
using Newtonsoft.Json;
using static Dallefen.ConsentGenerator.ConsentModel;

namespace FenvoRo.Tests.Consent
{
    /// <summary>
    /// The site's Web API in process, with the routes the site's start registers, on a test database with two templates
    /// (1 HF, 2 STX) in Danish and English. A client carries the token a logged-in page of a licensed site hands the
    /// consent module (AbsenceTokenManager), as the module sends it (Authorization and Ums-Token).
    /// </summary>
    public sealed class ConsentSite : IDisposable
    {
        public TestDatabase Db { get; } = new TestDatabase();
        // One server for all tests: it finds the site's API controllers once.
        private static readonly Lazy<HttpServer> Server = new Lazy<HttpServer>(() =>
        {
            var config = new HttpConfiguration();
            Global_asax.RegisterWebApi(config);
            return new HttpServer(config);
        });
        private HttpServer server => Server.Value;

        public ConsentSite()
        {
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            Db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF'), (2, 'STX');
INSERT INTO Languages (LCID, Description, Culture, AllowedOnWeb) VALUES (1030, 'Dansk', 'da-DK', 1), (1033, 'English', 'en-US', 1);
INSERT INTO UMSWebGeneralSettings_Xref_Languages (UMSWebGeneralSettings_ID, Languages_LCID) VALUES (0, 1030), (0, 1033);");
        }

        public HttpClient Client(AccessLevel level, string userName = "admin1")
        {
            var client = new HttpClient(server) { BaseAddress = new Uri("http://ums.school.test/") };
            var token = AbsenceTokenManager.GenerateToken(userName, "SCHOOL", (int)level, DateTime.Now, DateTime.Now.AddDays(1), "https://ums.school.test");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
            client.DefaultRequestHeaders.Add("Ums-Token", token);
            return client;
        }

        public HttpClient Anonymous() => new HttpClient(server) { BaseAddress = new Uri("http://ums.school.test/") };

        public static async Task<T> Get<T>(HttpClient client, string url)
        {
            var response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>Posts the list as the module does (property names as declared) and answers the number of questions saved.</summary>
        public static async Task<int> Save(HttpClient client, QuestionListModel list)
        {
            var response = await client.PostAsync("api/LinkQuestionWithTemplate", new StringContent(System.Text.Json.JsonSerializer.Serialize(list), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return int.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>A new question for the template as the module adds it: a negative id, a heading and text in each language.</summary>
        public static void AddNew(QuestionListModel list, int templateId, int tempId, bool mandatory, params (int Lcid, string Heading, string Text)[] texts)
        {
            list.Questions.Add(new QuestionsModel { TemplateQuestionId = tempId, TemplateId = templateId, MasterQuestionId = -1, IsTrueFalse = true, IsMandatory = mandatory });
            foreach (var t in texts)
            {
                list.QuestionsHeading.Add(new QuestionsHeadingModel { TemplateQuestionId = tempId, LanguageID = t.Lcid, QuestionHeading = t.Heading });
                list.QuestionsText.Add(new QuestionsTextModel { TemplateQuestionId = tempId, LanguageID = t.Lcid, QuestionText = t.Text });
            }
        }

        public static string Heading(QuestionListModel list, QuestionsModel question, int lcid) =>
            list.QuestionsHeading.Single(h => h.TemplateQuestionId == question.TemplateQuestionId && h.LanguageID == lcid).QuestionHeading;

        public void Dispose()
        {
            Db.Dispose();
        }
    }
}
