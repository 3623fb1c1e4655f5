/*
 * Tests the Templates page with bUnit, rendered inside a TelerikRootComponent, with its HttpClient
 * backed by FakeApi so that GETs are answered from a table keyed by path and query and every
 * request is recorded. The constructor registers the page's services and the canned server data.
 * OpenPage then loads the access level and the languages before rendering, as the page needs. Each
 * test drives the page through CSS selectors on the rendered markup. Tests that save check the
 * shown headings and the JSON body of the single POST that Save sends.
 */
using System.Text.Json;
using Blazored.LocalStorage;
using Bunit;
using ConsentModule.Localization;
using ConsentModule.Managers;
using ConsentModule.Models;
using ConsentModule.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Telerik.Blazor.Components;
using Xunit;

namespace ConsentModule.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with its own FakeApi,
    /// settings and bUnit services.
    /// </summary>
    public class TemplatesPageTests : BunitContext
    {
        private readonly FakeApi api = new();
        /// <summary>
        /// The IConfiguration factory below is only run when the configuration is first resolved. A
        /// test can therefore set debug here before opening the page, and OpenPage reads the same
        /// dictionary directly.
        /// </summary>
        private readonly Dictionary<string, string?> settings = new() { ["debug"] = "false" };

        public TemplatesPageTests()
        {
            Services.AddSingleton(new HttpClient(api) { BaseAddress = new Uri("http://localhost/") });
            Services.AddSingleton<IConfiguration>(_ => new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
            Services.AddBlazoredLocalStorage();
            Services.AddLocalization();
            Services.AddScoped<LanguageManager>();
            Services.AddScoped<NotificationManager>();
            Services.AddScoped<UserAccessManager>();
            // The page reads its token from local storage through JS interop under this key. The
            // first test checks that token-1 goes out in two request headers.
            JSInterop.Setup<string>("localStorage.getItem", "ums-consent-token").SetResult("token-1");

            api.Answers["api/GetLanguages"] = new[] { new { LCID = 1030, Culture = "da-DK" }, new { LCID = 1033, Culture = "en-US" } };
            api.Answers["api/GetUserInfo"] = 0; // the admin: the server checks its admin-only actions against default(AccessLevel)
            api.Answers["api/GetTemplates"] = new[] { new { Number = 1, Template = "Ordinære hold" }, new { Number = 2, Template = "Under 18 år" } };
            // Template 1 has question 11, which is mandatory, and question 12. Through Questions,
            // their heading ids are 110/111 and 120/121, with the Danish entry on id*10 and the
            // English one on id*10+1.
            api.Answers["api/GetTemplateQuestions?id=1"] = Questions(1, (11, true, "Billeder", "Pictures"), (12, false, "Ekskursioner", "Excursions"));
            api.Answers["api/GetTemplateQuestions?id=2"] = Questions(2, (21, false, "Nyhedsbrev", "Newsletter"));
        }

        // A template's questions as the server answers them: a heading and a text in each language.
        private static object Questions(int templateId, params (int Id, bool Mandatory, string Danish, string English)[] questions) => new
        {
            Questions = questions.Select(q => new { TemplateQuestionId = q.Id, TemplateId = templateId, MasterQuestionId = -1, IsMandatory = q.Mandatory, IsTrueFalse = true }),
            QuestionsHeading = questions.SelectMany(q => new[]
            {
                new { QuestionHeadingId = q.Id * 10, TemplateQuestionId = q.Id, QuestionHeading = q.Danish, LanguageID = 1030 },
                new { QuestionHeadingId = q.Id * 10 + 1, TemplateQuestionId = q.Id, QuestionHeading = q.English, LanguageID = 1033 }
            }),
            QuestionsText = questions.SelectMany(q => new[]
            {
                new { QuestionTextId = q.Id * 10, TemplateQuestionId = q.Id, QuestionText = q.Danish + "?", LanguageID = 1030 },
                new { QuestionTextId = q.Id * 10 + 1, TemplateQuestionId = q.Id, QuestionText = q.English + "?", LanguageID = 1033 }
            }),
            QuestionsOption = Array.Empty<object>()
        };

        /// <summary>
        /// Loads what the page expects before it renders, then blocks until the first question card
        /// is in the markup, because the templates and questions arrive asynchronously.
        /// </summary>
        private async Task<IRenderedComponent<TelerikRootComponent>> OpenPage()
        {
            // The access level must be loaded before rendering, since the page sends anyone but
            // the admin away. Debug mode skips the access check.
            if (settings["debug"] != "true")
                await Services.GetRequiredService<UserAccessManager>().LoadUserAccessLevelAsync();
            await Services.GetRequiredService<LanguageManager>().LoadLanguagesAsync(settings["debug"] == "true");
            var cut = Render<TelerikRootComponent>(p => p.AddChildContent<Templates>());
            // WaitForAssertion re-runs the check after each render until it passes or times out.
            // It fails if no card ever appears, for example after a redirect.
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".card.mb-3")));
            return cut;
        }

        /// <summary>
        /// Returns the question headings of the cards in the order the page shows them.
        /// </summary>
        private static List<string> Headings(IRenderedComponent<TelerikRootComponent> cut) =>
            cut.FindAll(".card.mb-3 p.text-uppercase strong").Select(x => x.TextContent).ToList();

        /// <summary>
        /// The open window has two textboxes: the heading first and the text second, for the
        /// language tab currently selected.
        /// </summary>
        private static void Fill(IRenderedComponent<TelerikRootComponent> cut, string heading, string text)
        {
            cut.FindAll(".k-window input.k-textbox")[0].Change(heading);
            cut.FindAll(".k-window input.k-textbox")[1].Change(text);
        }

        /// <summary>
        /// Matches the trimmed button text exactly. First throws if no button has that text, so a
        /// renamed button fails the test here.
        /// </summary>
        private static void ClickButton(IRenderedComponent<TelerikRootComponent> cut, string selector, string text) =>
            cut.FindAll(selector).First(x => x.TextContent.Trim() == text).Click();

        /// <summary>
        /// Clicks Save, waits for the POST, and requires exactly one POST, to
        /// api/LinkQuestionWithTemplate. It returns the parsed body, and FakeApi answers every POST
        /// with 1.
        /// </summary>
        private JsonElement Save(IRenderedComponent<TelerikRootComponent> cut)
        {
            ClickButton(cut, ".card-footer button", "Save");
            cut.WaitForAssertion(() => Assert.Contains(api.Requests, r => r.Method == HttpMethod.Post));
            var post = api.Requests.Single(r => r.Method == HttpMethod.Post);
            Assert.Equal("api/LinkQuestionWithTemplate", post.PathAndQuery);
            return JsonDocument.Parse(post.Body!).RootElement;
        }

        /// <summary>
        /// Picks the entries of one posted list, QuestionsHeading or QuestionsText, that belong to
        /// a question id, keeping the posted order.
        /// </summary>
        private static IEnumerable<JsonElement> Texts(JsonElement posted, string list, int questionId) =>
            posted.GetProperty(list).EnumerateArray().Where(x => x.GetProperty("TemplateQuestionId").GetInt32() == questionId);

        [Fact]
        public async Task Lists_the_templates_and_the_first_ones_questions_in_the_selected_language_with_the_users_token()
        {
            var cut = await OpenPage();

            // The selector lists both templates by name. The first one is selected on load, so its
            // questions 11 and 12 are shown.
            Assert.Equal(new[] { "Ordinære hold", "Under 18 år" }, cut.FindAll("section select.custom-select option").Select(x => x.TextContent));
            Assert.Equal(new[] { "Billeder", "Ekskursioner" }, Headings(cut));
            // Only question 11 is mandatory, so exactly one card carries the asterisk.
            Assert.Single(cut.FindAll(".card.mb-3 .fa-asterisk"));
            var request = api.Requests.Single(r => r.PathAndQuery == "api/GetTemplates").Request;
            Assert.Equal("token-1", request.Headers.GetValues("Ums-Token").Single());
            Assert.Equal("token-1", request.Headers.GetValues("Authorization").Single());
        }

        [Fact]
        public async Task In_debug_mode_reads_the_sample_data_instead_of_the_server()
        {
            // questions.json is given template 2's questions, so seeing Nyhedsbrev proves the data
            // came from the sample file and not from the server's template 1.
            settings["debug"] = "true";
            api.Answers["sample-data/languages.json"] = api.Answers["api/GetLanguages"];
            api.Answers["sample-data/templates.json"] = api.Answers["api/GetTemplates"];
            api.Answers["sample-data/questions.json"] = api.Answers["api/GetTemplateQuestions?id=2"];

            var cut = await OpenPage();

            Assert.Equal(new[] { "Nyhedsbrev" }, Headings(cut));
            // StartsWith covers both api/GetTemplates and api/GetTemplateQuestions.
            Assert.DoesNotContain(api.Requests, r => r.PathAndQuery.StartsWith("api/GetTemplate"));
        }

        [Fact]
        public async Task Shows_the_questions_in_the_language_the_user_selects()
        {
            var cut = await OpenPage();

            // InvokeAsync runs the switch on the renderer's dispatcher, so the page re-renders
            // with the English headings.
            await cut.InvokeAsync(() => Services.GetRequiredService<LanguageManager>().SelectLanguage(1033));

            Assert.Equal(new[] { "Pictures", "Excursions" }, Headings(cut));
        }

        [Theory]
        [InlineData(AccessLevel.Student)]
        [InlineData(AccessLevel.Teacher)]
        [InlineData(AccessLevel.ViewAll)]
        public async Task Sends_everyone_but_the_admin_to_the_students_page(AccessLevel level)
        {
            // Each level is sent as its number. Only 0, the admin, may stay.
            api.Answers["api/GetUserInfo"] = (int)level;
            await Services.GetRequiredService<UserAccessManager>().LoadUserAccessLevelAsync();

            // Rendered without OpenPage, which would wait for cards that a redirected page never
            // shows.
            Render<TelerikRootComponent>(p => p.AddChildContent<Templates>());

            Assert.Equal("http://localhost/Students", Services.GetRequiredService<NavigationManager>().Uri);
            Assert.DoesNotContain(api.Requests, r => r.PathAndQuery == "api/GetTemplates");
        }

        [Fact]
        public async Task Switching_template_loads_its_questions()
        {
            var cut = await OpenPage();

            // The option value is the template number, so 2 selects "Under 18 år".
            cut.Find("section select.custom-select").Change("2");

            cut.WaitForAssertion(() => Assert.Equal(new[] { "Nyhedsbrev" }, Headings(cut)));
            Assert.Contains("'Under 18 år'", cut.Find(".card-header strong").TextContent);
        }

        [Fact]
        public async Task Asks_before_switching_template_away_from_unsaved_changes_and_stays_when_refused()
        {
            var cut = await OpenPage();
            // Deleting Billeder and confirming with OK leaves template 1 with an unsaved change.
            cut.FindAll(".consent-custom-btn a")[0].Click();
            ClickButton(cut, ".k-dialog button", "OK");

            cut.Find("section select.custom-select").Change("2");
            cut.WaitForAssertion(() => Assert.Contains("unsaved", cut.Find(".k-dialog .k-window-content").TextContent));
            // Cancel keeps template 1 with Billeder still deleted. Template 2's questions are
            // never fetched.
            ClickButton(cut, ".k-dialog button", "Cancel");

            Assert.Equal(new[] { "Ekskursioner" }, Headings(cut));
            Assert.DoesNotContain(api.Requests, r => r.PathAndQuery == "api/GetTemplateQuestions?id=2");
        }

        [Fact]
        public async Task Adds_a_question_in_each_language_linked_to_its_texts_by_one_new_id_and_saves_it()
        {
            var cut = await OpenPage();

            // A new question is filled in Danish on the first tab. The switch marks it mandatory.
            // Then the English tab is filled, and submitting closes the window.
            ClickButton(cut, ".card-header button", "Add");
            Fill(cut, "Kørsel", "Må vi køre dig?");
            cut.Find(".k-switch").Click();
            ClickButton(cut, ".k-tabstrip-items button", "en-US");
            Fill(cut, "Driving", "May we drive you?");
            cut.Find(".k-window form").Submit();

            Assert.Empty(cut.FindAll(".k-window"));
            Assert.Equal(new[] { "Billeder", "Ekskursioner", "Kørsel" }, Headings(cut));
            var posted = Save(cut);
            Assert.Equal(Services.GetRequiredService<IStringLocalizer<Templates>>()["QuestionSaved"].Value, Services.GetRequiredService<NotificationManager>().Text);
            // The new question is the only one with a negative id, and Single fails if there are
            // more. Its headings and texts in both languages carry that same id.
            var added = posted.GetProperty("Questions").EnumerateArray().Single(x => x.GetProperty("TemplateQuestionId").GetInt32() < 0);
            var id = added.GetProperty("TemplateQuestionId").GetInt32();
            Assert.Equal(1, added.GetProperty("TemplateId").GetInt32());
            Assert.Equal(-1, added.GetProperty("MasterQuestionId").GetInt32());
            Assert.True(added.GetProperty("IsMandatory").GetBoolean());
            Assert.True(added.GetProperty("IsTrueFalse").GetBoolean());
            // Danish comes before English, matching the order in which the tabs were filled.
            Assert.Equal(new[] { "Kørsel", "Driving" }, Texts(posted, "QuestionsHeading", id).Select(x => x.GetProperty("QuestionHeading").GetString()));
            Assert.Equal(new[] { 1030, 1033 }, Texts(posted, "QuestionsText", id).Select(x => x.GetProperty("LanguageID").GetInt32()));
            Assert.Equal(new[] { "Må vi køre dig?", "May we drive you?" }, Texts(posted, "QuestionsText", id).Select(x => x.GetProperty("QuestionText").GetString()));
            
        }

        [Fact]
        public async Task An_empty_heading_shows_the_missing_entry_message_and_adds_nothing()
        {
            var cut = await OpenPage();

            ClickButton(cut, ".card-header button", "Add");
            // With an empty heading, submitting keeps the window open with the missing entry
            // message and adds no card.
            Fill(cut, "", "Må vi køre dig?");
            cut.Find(".k-window form").Submit();

            Assert.Equal(LanguageStrings.missingentry, cut.Find(".k-window .k-form-error").TextContent);
            Assert.Equal(new[] { "Billeder", "Ekskursioner" }, Headings(cut));
        }

        [Fact]
        public async Task Copies_a_question_from_another_template_as_a_new_question_of_this_one()
        {
            var cut = await OpenPage();

            ClickButton(cut, ".card-header button", "Add existing");
            // The first select picks template 2. The second select is filled with its questions
            // once they load, hence the wait.
            cut.FindAll(".k-window select")[0].Change("2");
            cut.WaitForAssertion(() => Assert.Equal("Nyhedsbrev", cut.FindAll(".k-window select")[1].TextContent.Trim()));
            // Copying puts the chosen question's texts into the add form. Submitting it adds a new
            // question to template 1.
            cut.Find(".k-window button.custom-save-btn").Click();
            Assert.Equal("Nyhedsbrev", cut.FindAll(".k-window input.k-textbox")[0].GetAttribute("value"));
            cut.Find(".k-window form").Submit();

            var posted = Save(cut);
            var copy = posted.GetProperty("Questions").EnumerateArray().Single(x => x.GetProperty("TemplateQuestionId").GetInt32() < 0);
            Assert.Equal(1, copy.GetProperty("TemplateId").GetInt32());
            Assert.Equal(new[] { "Nyhedsbrev", "Newsletter" }, Texts(posted, "QuestionsHeading", copy.GetProperty("TemplateQuestionId").GetInt32()).Select(x => x.GetProperty("QuestionHeading").GetString()));
            // Nothing is posted under question 21's own id, so the copy carries a new negative id
            // and template 2's question stays untouched.
            Assert.Empty(Texts(posted, "QuestionsHeading", 21));
        }

        [Fact]
        public async Task Edits_a_question_in_place_keeping_its_ids()
        {
            var cut = await OpenPage();

            // The second edit button belongs to question 12, whose current heading is prefilled.
            cut.FindAll(".consent-custom-btn button")[1].Click();
            Assert.Equal("Ekskursioner", cut.FindAll(".k-window input.k-textbox")[0].GetAttribute("value"));
            Fill(cut, "Ture ud af huset", "Må du komme med på ture?");
            // Question 12 was not mandatory, so this turns IsMandatory to true, as checked below.
            cut.Find(".k-switch").Click();
            cut.Find(".k-window form").Submit();

            Assert.Equal(new[] { "Billeder", "Ture ud af huset" }, Headings(cut));
            var posted = Save(cut);
            // Editing keeps ids 11 and 12, and no negative id is added.
            Assert.Equal(new[] { 11, 12 }, posted.GetProperty("Questions").EnumerateArray().Select(x => x.GetProperty("TemplateQuestionId").GetInt32()));
            Assert.True(posted.GetProperty("Questions")[1].GetProperty("IsMandatory").GetBoolean());
            var heading = Texts(posted, "QuestionsHeading", 12).First();
            // 120 is 12*10, the Danish heading's id from Questions, which is kept while its text
            // changes.
            Assert.Equal(120, heading.GetProperty("QuestionHeadingId").GetInt32());
            Assert.Equal("Ture ud af huset", heading.GetProperty("QuestionHeading").GetString());
            // Only the Danish tab was edited, so the English heading stays as it was loaded.
            Assert.Equal("Excursions", Texts(posted, "QuestionsHeading", 12).Last().GetProperty("QuestionHeading").GetString());
        }

        [Fact]
        public async Task Deletes_a_question_only_when_confirmed_and_saves_it_as_deleted()
        {
            var cut = await OpenPage();

            cut.FindAll(".consent-custom-btn a")[0].Click();
            // The confirm dialog quotes the heading of the question to be deleted. Cancel leaves
            // both cards in place.
            Assert.Contains("'Billeder'", cut.Find(".k-dialog .k-window-content").TextContent);
            ClickButton(cut, ".k-dialog button", "Cancel");
            Assert.Equal(new[] { "Billeder", "Ekskursioner" }, Headings(cut));

            cut.FindAll(".consent-custom-btn a")[0].Click();
            ClickButton(cut, ".k-dialog button", "OK");
            // The card goes away only after the dialog is confirmed, which the wait allows for.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Ekskursioner" }, Headings(cut)));

            var posted = Save(cut);
            // The deleted question is still posted, in its place, with IsDeleted set to true,
            // while the card is no longer shown.
            Assert.True(posted.GetProperty("Questions")[0].GetProperty("IsDeleted").GetBoolean());
            Assert.False(posted.GetProperty("Questions")[1].GetProperty("IsDeleted").GetBoolean());
        }
    }
}
