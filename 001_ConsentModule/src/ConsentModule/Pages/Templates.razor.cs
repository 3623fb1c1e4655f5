/*
 * Lets a user pick a consent template, see its questions in the current language, and add, copy,
 * edit or delete them before posting the whole set back to the API. Startup copies a stored token
 * into the HttpClient headers and sends student, teacher and view-all users to the Students page.
 * It then loads the templates and question lists, either from sample JSON files or from the API,
 * depending on the debug setting. Edits go through the per-language Questions buffer: AddQuestion,
 * EditQuestion and AddExsitingQuestion fill it, OnSubmitHandler merges it into questionList, and
 * SaveQuestions posts questionList. New questions carry negative temporary ids, and PendingChanges
 * asks for confirmation before unsaved edits are dropped.
 */
using ConsentModule.Localization;
using ConsentModule.Managers;
using ConsentModule.Models;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;
using System.Net.Http.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace ConsentModule.Pages
{
    /// <summary>
    /// Both the root path and /template resolve to this component.
    /// </summary>
    [Route("/")]
    [Route("/template")]
    public class Templates : ComponentBase, IDisposable
    {
        [Inject] public HttpClient Http { get; set; }
        [Inject] public ILocalStorageService LocalStore { get; set; }
        [Inject] public IConfiguration Config { get; set; }
        [Inject] NavigationManager Navigation { get; set; }
        [Inject] public LanguageManager LangManager { get; set; }
        [Inject] public NotificationManager Notify { get; set; }
        [Inject] public IStringLocalizer<Templates> Loc { get; set; }
        [Inject] public IStringLocalizer<LanguageStrings> SharedLoc { get; set; }
        /// <summary>
        /// Receives the token read at startup and supplies the access level that decides whether
        /// the page redirects.
        /// </summary>
        [Inject] UserAccessManager Uam { get; set; }
        [Inject] ILocalStorageService LocalStorage { get; set; }
        /// <summary>
        /// Must be cascaded by an ancestor component, because OnSelectedChange and DeleteQuestion
        /// await its ConfirmAsync.
        /// </summary>
        [CascadingParameter] public DialogFactory Dialogs { get; set; }
        /// <summary>
        /// Feeds both template dropdowns. Its first entry becomes the default selection for the
        /// main view and for the add-existing window.
        /// </summary>
        private List<TemplatesModel> templates = new();
        /// <summary>
        /// Questions of the template browsed in the add-existing window. It is fetched separately
        /// from questionList, so browsing another template never touches the list being edited.
        /// </summary>
        private QuestionListModel existingQuestionList = new();
        /// <summary>
        /// Working copy of the selected template's questions, headings and texts. It is changed in
        /// place (deletions are only flagged) and is posted whole by SaveQuestions.
        /// </summary>
        private QuestionListModel questionList = new();
        /// <summary>
        /// Edit buffer with one entry per language, matched by LanguageID, and each language tab's
        /// form binds to one entry. Every entry carries the same TemplateQuestionId, and
        /// OnSubmitHandler reads it from the first entry: zero means create, anything else means
        /// update.
        /// </summary>
        public List<Question> Questions { get; set; } = new();
        public int ActiveTabIndex { get; set; }
        public bool CreateQuestionWindowVisble { get; set; }
        public bool CreateExistingQuestionWindowVisble { get; set; }
        /// <summary>
        /// A single value shared by all language tabs, because mandatory is a property of the
        /// question, not of a translation.
        /// </summary>
        public bool IsMandatory { get; set; }
        /// <summary>
        /// Set by DeleteQuestion and OnSubmitHandler. Cleared by a successful save or a confirmed
        /// template switch.
        /// </summary>
        public bool PendingChanges;
        TemplatesModel? selectedTemplate;
        TemplatesModel? existingSelectedTemplate;
        /// <summary>
        /// Id of the question chosen in the add-existing window. Zero means nothing is chosen, and
        /// AddExsitingQuestion then does nothing.
        /// </summary>
        int SelectedTemplateQuestionId;
        /// <summary>
        /// Source of temporary ids for questions created here. It starts at -1 and only decreases,
        /// so ids stay negative and unique and never equal the zero that marks a new buffer.
        /// </summary>
        int tempQuestionTemplateId = -1;
        public void Dispose()
        {
            // Pairs with the subscription in OnInitializedAsync so language changes no longer call
            // StateHasChanged on a disposed component.
            LangManager.OnChange -= StateHasChanged;
        }

        #region Override Methods
        protected override async Task OnInitializedAsync()
        {
            // Returns null when the key is absent, and the check below then skips the headers.
            Uam.Token = await LocalStorage.GetItemAsStringAsync("ums-consent-token");

            // The Contains checks stop a repeat visit from appending the token a second time to
            // the same client's default headers. The token is added under both header names.
            if (Uam.Token != null && Uam.Token != "" && !Http.DefaultRequestHeaders.Contains("Ums-Token") && !Http.DefaultRequestHeaders.Contains("Authorization"))
            {
                Http.DefaultRequestHeaders.Add("Authorization", Uam.Token);
                Http.DefaultRequestHeaders.Add("Ums-Token", Uam.Token);
            }

            // Subscribed before the redirect check, so it is removed in Dispose even when the page
            // redirects straight away.
            LangManager.OnChange += StateHasChanged;

            // These three access levels never load template data here. The return skips every
            // fetch below.
            if (Uam.UserAccessLevel == AccessLevel.Student || Uam.UserAccessLevel == AccessLevel.Teacher || Uam.UserAccessLevel == AccessLevel.ViewAll)
            {
                Navigation.NavigateTo("Students");
                
                return;
            }

            // Convert.ToBoolean treats a missing key (null) as false and parses "true"/"false" in
            // any letter case. Any other text throws FormatException.
            if (Convert.ToBoolean(Config["debug"]))
            {
                // Both question lists come from the same sample file, and
                // SelectedTemplateQuestionId stays 0 on this path until the user picks a question.
                templates = await Http.GetFromJsonAsync<List<TemplatesModel>>("sample-data/templates.json");
                selectedTemplate = templates.FirstOrDefault() ?? null;
                existingSelectedTemplate = templates.FirstOrDefault() ?? null;
                existingQuestionList = await Http.GetFromJsonAsync<QuestionListModel>("sample-data/questions.json");
                questionList = await Http.GetFromJsonAsync<QuestionListModel>("sample-data/questions.json");
            }
            else {
                templates = await Http.GetFromJsonAsync<List<TemplatesModel>>("api/GetTemplates");
                selectedTemplate = templates.FirstOrDefault() ?? null;
                // With no templates, both question lists stay as freshly constructed models and
                // the render checks decide what appears.
                if (selectedTemplate == null)
                {
                    return;
                }
                // Fetched for the first template.
                questionList = await Http.GetFromJsonAsync<QuestionListModel>($"api/GetTemplateQuestions?id={selectedTemplate.Number}");

                existingSelectedTemplate = templates.FirstOrDefault() ?? null;
                // Fetches the same template a second time so that existingQuestionList is a
                // separate deserialized object graph from questionList.
                existingQuestionList = await Http.GetFromJsonAsync<QuestionListModel>($"api/GetTemplateQuestions?id={existingSelectedTemplate.Number}");
                // Preselects the first question, which matches the option the browser shows first,
                // so saving the add-existing window without touching its second dropdown still
                // copies a question.
                var firstQuestion = existingQuestionList.Questions.FirstOrDefault() ?? null;
                if (firstQuestion != null)
                {
                    SelectedTemplateQuestionId = firstQuestion.TemplateQuestionId;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts a brand-new question with one blank buffer entry per language. TemplateQuestionId
        /// is not set, so OnSubmitHandler takes the create branch when it sees zero.
        /// </summary>
        protected void AddQuestion()
        {
            Questions.Clear();
            foreach (var lang in LangManager.Languages)
            {
                Questions.Add(new Question
                {
                    LanguageID = lang.LCID,
                });
            }

            IsMandatory = false;
            ActiveTabIndex = 0;
            CreateQuestionWindowVisble = true;
        }

        /// <summary>
        /// Wired as an Action, so Blazor re-renders at the first await. The explicit
        /// StateHasChanged at the end is what shows the newly fetched questions.
        /// </summary>
        protected async void OnSelectedChange(ChangeEventArgs e)
        {
            var confirmed = true;

            // The dialog is shown only when there are unsaved edits. A confirmed switch discards
            // them because questionList is replaced below.
            if (PendingChanges == true)
            {
                confirmed = await Dialogs.ConfirmAsync($"{Loc["QuestionUnsavedChanges"]}", Loc["QuestionDeleteConfirmHeader"]);
            }

            if (!confirmed)
            {
                return;
            }

            PendingChanges = false;
            // The option value is the template's Number, written as an int in BuildRenderTree, so
            // int.Parse reverses it.
            int intValue = int.Parse(e.Value.ToString());
            selectedTemplate = templates.FirstOrDefault(x => x.Number == intValue);
            questionList = await Http.GetFromJsonAsync<QuestionListModel>($"api/GetTemplateQuestions?id={selectedTemplate.Number}");
            StateHasChanged();
        }

        /// <summary>
        /// Ignores PendingChanges because it only replaces the browsing list, not the one being
        /// edited.
        /// </summary>
        protected async void OnSelectedChangeExisitingTemplate(ChangeEventArgs e)
        {
            int intValue = int.Parse(e.Value.ToString());
            existingSelectedTemplate = templates.FirstOrDefault(x => x.Number == intValue);
            existingQuestionList = await Http.GetFromJsonAsync<QuestionListModel>($"api/GetTemplateQuestions?id={existingSelectedTemplate.Number}");
            var firstQuestion = existingQuestionList?.Questions?.FirstOrDefault();
            // Falls back to 0 when the template has no questions. That disables saving in
            // AddExsitingQuestion, and the second dropdown is also rendered disabled.
            SelectedTemplateQuestionId = firstQuestion != null ? firstQuestion.TemplateQuestionId : 0;
            StateHasChanged();
        }

        /// <summary>
        /// Receives the TemplateQuestionId written as the option value in the add-existing window.
        /// </summary>
        protected void OnSelectedChangeForTemplateQuestion(ChangeEventArgs e)
        {
            int intValue = int.Parse(e.Value.ToString());
            SelectedTemplateQuestionId = intValue;
        }

        /// <summary>
        /// Copies a question from another template into the edit buffer and opens the edit window
        /// for review. Nothing reaches questionList until that form is submitted.
        /// </summary>
        protected void AddExsitingQuestion()
        {
            if (SelectedTemplateQuestionId != 0)
            {
                CreateExistingQuestionWindowVisble = false;

                Questions.Clear();

                var headings = existingQuestionList.QuestionsHeading.Where(x => x.TemplateQuestionId == SelectedTemplateQuestionId);
                var questions = existingQuestionList.QuestionsText.Where(x => x.TemplateQuestionId == SelectedTemplateQuestionId);

                foreach (var lang in LangManager.Languages)
                {
                    // TemplateQuestionId is forced to 0 so that submitting creates a new question
                    // in the current template instead of updating the source question.
                    Questions.Add(new Question
                    {
                        LanguageID = lang.LCID,
                        TemplateQuestionId = 0
                    });
                }

                // Each heading and text is placed into the buffer entry with the same LanguageID.
                // Languages the source lacks keep empty fields.
                foreach (var heading in headings)
                {
                    Questions.FirstOrDefault(x => x.LanguageID == heading.LanguageID).QuestionHeading = heading.QuestionHeading;
                }

                foreach (var text in questions)
                {
                    Questions.FirstOrDefault(x => x.LanguageID == text.LanguageID).QuestionText = text.QuestionText;
                }

                // The mandatory flag is copied from the source question, not reset as in
                // AddQuestion.
                IsMandatory = existingQuestionList.Questions.FirstOrDefault(x => x.TemplateQuestionId == SelectedTemplateQuestionId).IsMandatory;
                ActiveTabIndex = 0;
                CreateQuestionWindowVisble = true;
            }
        }

        /// <summary>
        /// Wired as an Action, like OnSelectedChange. The whole questionList is posted, including
        /// questions flagged IsDeleted and new ones still carrying negative temporary ids. The list
        /// is not reloaded afterwards.
        /// </summary>
        protected async void SaveQuestions()
        {
            try
            {
                var response = await Http.PostAsJsonAsync("api/LinkQuestionWithTemplate", questionList, ProgramVariables.jsonOptions);
                // A non-success status throws HttpRequestException, which lands in the catch.
                // PendingChanges then stays true.
                response.EnsureSuccessStatusCode();
                PendingChanges = false;
                Notify.ShowSuccessNotification(Loc["QuestionSaved"]);
            }
            catch (Exception ex)
            {
                Notify.ShowInfoNotification(ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation and then only flags the question. It disappears from the page
        /// because rendering filters IsDeleted, and it reaches the server only when SaveQuestions
        /// posts the list.
        /// </summary>
        protected async Task DeleteQuestion(QuestionsModel question)
        {
            // Looks up the heading in the current language for the prompt. If none exists, the
            // prompt shows empty quotes.
            var currentQuestionText = questionList.QuestionsHeading.FirstOrDefault(x => x.TemplateQuestionId == question.TemplateQuestionId && x.LanguageID == LangManager.SelectedLanguage.LCID);
            var confirmed = await Dialogs.ConfirmAsync($"{Loc["QuestionDeleteConfirmText"]} '{currentQuestionText?.QuestionHeading}'?", Loc["QuestionDeleteConfirmHeader"]);

            if (confirmed)
            {
                questionList.Questions.FirstOrDefault(x => x.TemplateQuestionId == question.TemplateQuestionId).IsDeleted = true;
                PendingChanges = true;
                Notify.ShowSuccessNotification(Loc["QuestionDeleted"]);
            }
        }

        /// <summary>
        /// Loads a question from questionList into the buffer and keeps its TemplateQuestionId, so
        /// submitting updates that question in place. A question created earlier on this page keeps
        /// its negative id and is also updated rather than duplicated.
        /// </summary>
        protected void EditQuestion(QuestionsModel question)
        {
            Questions.Clear();

            var headings = questionList.QuestionsHeading.Where(x => x.TemplateQuestionId == question.TemplateQuestionId);
            var questions = questionList.QuestionsText.Where(x => x.TemplateQuestionId == question.TemplateQuestionId);

            foreach (var lang in LangManager.Languages)
            {
                Questions.Add(new Question
                {
                    LanguageID = lang.LCID,
                    TemplateQuestionId = question.TemplateQuestionId
                });
            }

            foreach (var heading in headings)
            {
                Questions.FirstOrDefault(x => x.LanguageID == heading.LanguageID).QuestionHeading = heading.QuestionHeading;
            }

            foreach (var text in questions)
            {
                Questions.FirstOrDefault(x => x.LanguageID == text.LanguageID).QuestionText = text.QuestionText;
            }

            IsMandatory = question.IsMandatory;
            ActiveTabIndex = 0;
            CreateQuestionWindowVisble = true;
        }

        /// <summary>
        /// Called by whichever language tab was submitted. Validate checks only that tab's model;
        /// the other languages' entries are copied as they are.
        /// </summary>
        private void OnSubmitHandler(EditContext editContext)
        {
            if (editContext.Validate())
            {
                // All buffer entries share one id, so the first entry decides the branch.
                if (Questions.First().TemplateQuestionId != 0)
                {
                    var question = questionList.Questions.FirstOrDefault(x => x.TemplateQuestionId == Questions.First().TemplateQuestionId);
                    question.IsMandatory = IsMandatory;

                    foreach (var item in LangManager.Languages)
                    {
                        var currentQuestionHeading = questionList.QuestionsHeading.FirstOrDefault(x => x.LanguageID == item.LCID && x.TemplateQuestionId == question.TemplateQuestionId);
                        var currentQuestionText = questionList.QuestionsText.FirstOrDefault(x => x.LanguageID == item.LCID && x.TemplateQuestionId == question.TemplateQuestionId);
                        // Adds a heading or text row for any language the question lacked, so
                        // after an update every current language has both rows.
                        if (currentQuestionHeading == null)
                        {
                            currentQuestionHeading = new QuestionsHeadingModel { LanguageID = item.LCID, TemplateQuestionId = question.TemplateQuestionId };
                            questionList.QuestionsHeading.Add(currentQuestionHeading);
                        }
                        if (currentQuestionText == null)
                        {
                            currentQuestionText = new QuestionsTextModel { LanguageID = item.LCID, TemplateQuestionId = question.TemplateQuestionId };
                            questionList.QuestionsText.Add(currentQuestionText);
                        }
                        currentQuestionHeading.QuestionHeading = Questions.FirstOrDefault(x => x.LanguageID == item.LCID).QuestionHeading;
                        currentQuestionText.QuestionText = Questions.FirstOrDefault(x => x.LanguageID == item.LCID).QuestionText;
                    }
                }
                else
                {
                    // Adds the question under the current temporary id, linked to the selected
                    // template. MasterQuestionId and IsTrueFalse get fixed values.
                    questionList.Questions.Add(new QuestionsModel
                    {
                        TemplateQuestionId = tempQuestionTemplateId,
                        IsDeleted = false,
                        IsMandatory = IsMandatory,
                        TemplateId = selectedTemplate.Number,
                        MasterQuestionId = -1,
                        IsTrueFalse = true
                    });

                    // One text row and one heading row are added per language, all keyed by the
                    // same temporary id.
                    foreach (var item in LangManager.Languages)
                    {
                        questionList.QuestionsText.Add(new QuestionsTextModel
                        {
                            LanguageID = item.LCID,
                            QuestionText = Questions.FirstOrDefault(x => x.LanguageID == item.LCID).QuestionText,
                            TemplateQuestionId = tempQuestionTemplateId,
                        });
                        questionList.QuestionsHeading.Add(new QuestionsHeadingModel
                        {
                            LanguageID = item.LCID,
                            QuestionHeading = Questions.FirstOrDefault(x => x.LanguageID == item.LCID).QuestionHeading,
                            TemplateQuestionId = tempQuestionTemplateId,
                        });
                    }
                }

                // Decremented after both branches. For example, create uses -1 and leaves -2, an
                // edit then leaves -3, and the next create uses -3, so ids stay unique.
                tempQuestionTemplateId -= 1;

                // Marks edits as unsaved and closes the window. The page shows the change
                // immediately because it reads questionList.
                PendingChanges = true;
                CreateQuestionWindowVisble = false;

                Notify.ShowSuccessNotification(Loc["QuestionCreated"]);
            }
        }
        #endregion

        #region Render
        /// <summary>
        /// Builds the markup by hand. Each call site has a fixed sequence number that Blazor's
        /// diffing relies on, and loops reuse the same numbers on every iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, SharedLoc["consentmodule"].Value);
                title.AddContent(3, " - ");
                title.AddContent(4, Loc["PageTitle"].Value);
            }));
            builder.CloseComponent();

            builder.OpenElement(5, "section");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-4");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-xl-12");
            builder.OpenElement(12, "h1");
            builder.AddContent(13, SharedLoc["consentmodule"].Value);
            builder.CloseElement();
            builder.OpenElement(14, "p");
            builder.AddAttribute(15, "class", "title-desc");
            builder.AddMarkupContent(16, "<i class=\"fas fa-info-circle mr-2\"></i>");
            builder.AddContent(17, Loc["QuestionsInfo"].Value);
            builder.CloseElement();
            builder.OpenElement(18, "p");
            builder.AddContent(19, Loc["ExtraInfo"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-xl-4 mb-3");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "input-group");
            builder.OpenElement(26, "select");
            builder.AddAttribute(27, "class", "custom-select");
            // Options carry no selected attribute, so the browser shows the first template, which
            // matches the initial selectedTemplate.
            builder.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectedChange));
            if (templates != null)
            {
                foreach (var template in templates)
                {
                    builder.OpenElement(29, "option");
                    builder.AddAttribute(30, "value", template.Number);
                    builder.AddContent(31, template.Template);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The card with its buttons is drawn only when questionList has a Questions
            // collection.
            if (questionList.Questions != null)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "row");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "col-xl-12");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "card consent-first-custom");

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "card-header");
                builder.OpenElement(40, "label");
                builder.AddAttribute(41, "class", "pt-2");
                builder.OpenElement(42, "strong");
                builder.AddContent(43, Loc["QuestionsOn"].Value);
                builder.AddContent(44, " '");
                builder.AddContent(45, selectedTemplate?.Template);
                builder.AddContent(46, "'");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "type", "button");
                builder.AddAttribute(49, "class", "btn btn-secondary float-right text-uppercase mb-2 ml-1 mr-2");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddQuestion));
                builder.AddContent(51, SharedLoc["add"].Value);
                builder.CloseElement();
                builder.OpenElement(52, "button");
                builder.AddAttribute(53, "type", "button");
                builder.AddAttribute(54, "class", "btn btn-secondary float-right text-uppercase mb-2 ml-1 mr-2");
                // Only opens the window. It shows whatever existingQuestionList already holds.
                builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CreateExistingQuestionWindowVisble = true));
                builder.AddContent(56, SharedLoc["addexisting"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "card-body");
                builder.OpenElement(59, "p");
                builder.AddAttribute(60, "class", "card-text");
                builder.AddContent(61, Loc["PageHeading"].Value);
                builder.CloseElement();
                // An empty but non-null list takes this branch and draws no cards. The no-records
                // card appears only when a collection or SelectedLanguage is null.
                if (questionList != null && questionList.Questions != null && questionList.QuestionsHeading != null && questionList.QuestionsText != null && LangManager.SelectedLanguage != null)
                {
                    // Questions flagged by DeleteQuestion are hidden but stay in questionList for
                    // saving.
                    foreach (var question in questionList.Questions.Where(x => !x.IsDeleted))
                    {
                        builder.OpenElement(62, "div");
                        builder.AddAttribute(63, "class", "card mb-3");
                        builder.OpenElement(64, "div");
                        builder.AddAttribute(65, "class", "card-body");
                        builder.OpenElement(66, "div");
                        builder.AddAttribute(67, "class", "row");
                        builder.OpenElement(68, "div");
                        builder.AddAttribute(69, "class", "col-sm-12 col-md-9");
                        builder.OpenElement(70, "p");
                        builder.AddAttribute(71, "class", "text-uppercase");
                        builder.OpenElement(72, "strong");
                        // The heading and text are looked up in the current language. A missing
                        // row renders as empty content.
                        builder.AddContent(73, questionList.QuestionsHeading.FirstOrDefault(x => x.TemplateQuestionId == question.TemplateQuestionId && x.LanguageID == LangManager.SelectedLanguage.LCID)?.QuestionHeading);
                        if (question.IsMandatory)
                        {
                            builder.AddMarkupContent(74, "<span class=\"fa-asterisk fas text-danger ml-1\"></span>");
                        }
                        builder.CloseElement();
                        builder.AddMarkupContent(75, "<br>");
                        builder.OpenElement(76, "span");
                        builder.AddAttribute(77, "class", "consent-font-normal");
                        builder.AddContent(78, questionList.QuestionsText.FirstOrDefault(x => x.TemplateQuestionId == question.TemplateQuestionId && x.LanguageID == LangManager.SelectedLanguage.LCID)?.QuestionText);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.OpenElement(79, "div");
                        builder.AddAttribute(80, "class", "col-sm-12 col-md-3 consent-custom-btn");
                        builder.OpenElement(81, "a");
                        // Each lambda captures that iteration's own foreach variable, so every
                        // button acts on its own question.
                        builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteQuestion(question)));
                        builder.AddMarkupContent(83, "<i class=\"fas fa-times-circle mr-1 ml-2 float-right\"></i>");
                        builder.CloseElement();
                        builder.OpenElement(84, "button");
                        builder.AddAttribute(85, "type", "button");
                        builder.AddAttribute(86, "class", "btn btn-bluish float-right text-uppercase mb-2 ml-1 mr-2");
                        builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditQuestion(question)));
                        builder.AddMarkupContent(88, "<i class=\"fas fa-edit mr-1\"></i>");
                        builder.AddContent(89, SharedLoc["edit"].Value);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "card mb-3");
                    builder.OpenElement(92, "div");
                    builder.AddAttribute(93, "class", "card-body");
                    builder.OpenElement(94, "div");
                    builder.AddAttribute(95, "class", "row");
                    builder.OpenElement(96, "div");
                    builder.AddAttribute(97, "class", "col-sm-12 col-md-12 mt-3");
                    builder.OpenElement(98, "p");
                    builder.AddAttribute(99, "class", "text-uppercase text-danger text-center");
                    builder.OpenElement(100, "strong");
                    builder.AddContent(101, SharedLoc["norecordsfound"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "card-footer text-muted");
                builder.OpenElement(104, "button");
                builder.AddAttribute(105, "class", "btn btn-secondary custom-save-btn float-right mr-2");
                builder.AddAttribute(106, "type", "button");
                // Posts questionList as it stands.
                builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveQuestions));
                builder.AddContent(108, SharedLoc["save"].Value);
                builder.CloseElement();
                builder.OpenElement(109, "button");
                builder.AddAttribute(110, "class", "btn btn-secondary custom-cancel-btn float-right mr-2");
                builder.AddAttribute(111, "type", "button");
                builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Notify.ShowInfoNotification("Questions has been reset.")));
                builder.AddContent(113, SharedLoc["reset"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            // The edit window. VisibleChanged writes back to CreateQuestionWindowVisble, so the
            // Close action and OnSubmitHandler both hide it through the same field.
            builder.OpenComponent<TelerikWindow>(114);
            builder.AddAttribute(115, "Width", "40%");
            builder.AddAttribute(116, "Height", "40%");
            builder.AddAttribute(117, "Centered", true);
            builder.AddAttribute(118, "Modal", true);
            builder.AddAttribute(119, "Draggable", false);
            builder.AddAttribute(120, "Visible", CreateQuestionWindowVisble);
            builder.AddAttribute(121, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => CreateQuestionWindowVisble = value));
            builder.AddAttribute(122, "WindowTitle", (RenderFragment)(windowTitle =>
            {
                windowTitle.OpenElement(123, "strong");
                windowTitle.AddContent(124, Loc["CreateNewQuestion"].Value);
                windowTitle.CloseElement();
            }));
            builder.AddAttribute(125, "WindowActions", (RenderFragment)(windowActions =>
            {
                windowActions.OpenComponent<WindowAction>(126);
                windowActions.AddAttribute(127, "Name", "Close");
                windowActions.CloseComponent();
            }));
            builder.AddAttribute(128, "WindowContent", (RenderFragment)(windowContent =>
            {
                windowContent.OpenComponent<TelerikTabStrip>(129);
                windowContent.AddAttribute(130, "ActiveTabIndex", ActiveTabIndex);
                // The tab index is two-way bound, so the reset to 0 in the opening methods brings
                // the first language tab forward.
                windowContent.AddAttribute(131, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
                windowContent.AddAttribute(132, "ChildContent", (RenderFragment)(tabs =>
                {
                    // One tab per language, titled by its culture. Each tab's form binds to the
                    // buffer entry with that LCID.
                    foreach (var item in LangManager.Languages)
                    {
                        tabs.OpenComponent<TabStripTab>(133);
                        tabs.AddAttribute(134, "Title", item.Culture);
                        tabs.AddAttribute(135, "ChildContent", (RenderFragment)(tab =>
                        {
                            tab.OpenComponent<TelerikForm>(136);
                            tab.AddAttribute(137, "Model", (object)Questions.FirstOrDefault(x => x.LanguageID == item.LCID));
                            // Every tab submits to the same handler with its own EditContext,
                            // which is why OnSubmitHandler validates only one language.
                            tab.AddAttribute(138, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmitHandler));
                            tab.AddAttribute(139, "FormValidation", (RenderFragment)(validation =>
                            {
                                validation.OpenComponent<DataAnnotationsValidator>(140);
                                validation.CloseComponent();
                            }));
                            tab.AddAttribute(141, "FormItems", (RenderFragment)(formItems =>
                            {
                                formItems.OpenComponent<FormItem>(142);
                                formItems.AddAttribute(143, "Field", "QuestionHeading");
                                formItems.AddAttribute(144, "LabelText", Loc["QuestionHeadline"].Value);
                                formItems.CloseComponent();

                                formItems.OpenComponent<FormItem>(145);
                                formItems.AddAttribute(146, "Field", "QuestionText");
                                formItems.AddAttribute(147, "LabelText", Loc["QuestionText"].Value);
                                formItems.CloseComponent();

                                formItems.OpenComponent<FormItem>(148);
                                formItems.AddAttribute(149, "Template", (RenderFragment)(mandatory =>
                                {
                                    mandatory.OpenElement(150, "label");
                                    mandatory.AddAttribute(151, "for", "mandatory");
                                    mandatory.AddContent(152, Loc["QuestionMandatory"].Value);
                                    mandatory.CloseElement();
                                    mandatory.AddMarkupContent(153, "<br>");
                                    mandatory.OpenComponent<TelerikSwitch<bool>>(154);
                                    mandatory.AddAttribute(155, "OnLabel", SharedLoc["yes"].Value);
                                    mandatory.AddAttribute(156, "OffLabel", SharedLoc["no"].Value);
                                    // The switch reads and writes the shared IsMandatory, so
                                    // toggling it on one tab shows on every tab.
                                    mandatory.AddAttribute(157, "Value", IsMandatory);
                                    mandatory.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsMandatory = value));
                                    // Gives the switch the expression that identifies the bound
                                    // value, alongside Value and ValueChanged.
                                    mandatory.AddAttribute(159, "ValueExpression", (Expression<Func<bool>>)(() => IsMandatory));
                                    mandatory.CloseComponent();
                                }));
                                formItems.CloseComponent();
                            }));
                            tab.AddAttribute(160, "FormButtons", (RenderFragment)(formButtons =>
                            {
                                formButtons.OpenComponent<TelerikButton>(161);
                                // A submit-type button, so a click raises the enclosing form's
                                // OnSubmit rather than a separate click handler.
                                formButtons.AddAttribute(162, "ButtonType", ButtonType.Submit);
                                formButtons.AddAttribute(163, "ThemeColor", "primary");
                                formButtons.AddAttribute(164, "ChildContent", (RenderFragment)(buttonContent =>
                                {
                                    buttonContent.AddContent(165, SharedLoc["save"].Value);
                                }));
                                formButtons.CloseComponent();
                            }));
                            tab.CloseComponent();
                        }));
                        tabs.CloseComponent();
                    }
                }));
                windowContent.CloseComponent();
            }));
            builder.CloseComponent();

            // The add-existing window. Its visibility is bound in the same way as the edit window
            // above.
            builder.OpenComponent<TelerikWindow>(166);
            builder.AddAttribute(167, "Width", "40%");
            builder.AddAttribute(168, "Height", "40%");
            builder.AddAttribute(169, "Centered", true);
            builder.AddAttribute(170, "Modal", true);
            builder.AddAttribute(171, "Draggable", false);
            builder.AddAttribute(172, "Visible", CreateExistingQuestionWindowVisble);
            builder.AddAttribute(173, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => CreateExistingQuestionWindowVisble = value));
            builder.AddAttribute(174, "WindowTitle", (RenderFragment)(windowTitle =>
            {
                windowTitle.OpenElement(175, "strong");
                windowTitle.AddContent(176, Loc["AddExistingQuestion"].Value);
                windowTitle.CloseElement();
            }));
            builder.AddAttribute(177, "WindowActions", (RenderFragment)(windowActions =>
            {
                windowActions.OpenComponent<WindowAction>(178);
                windowActions.AddAttribute(179, "Name", "Close");
                windowActions.CloseComponent();
            }));
            builder.AddAttribute(180, "WindowContent", (RenderFragment)(windowContent =>
            {
                // Its dropdowns and save button appear only when existingQuestionList has a
                // Questions collection.
                if (existingQuestionList.Questions != null)
                {
                    windowContent.OpenElement(181, "div");
                    windowContent.AddAttribute(182, "class", "input-group");
                    windowContent.OpenElement(183, "select");
                    windowContent.AddAttribute(184, "class", "custom-select");
                    windowContent.AddAttribute(185, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectedChangeExisitingTemplate));
                    // Uses the same templates list, and by default the browser shows the first
                    // option, which matches the initial existingSelectedTemplate.
                    foreach (var template in templates)
                    {
                        windowContent.OpenElement(186, "option");
                        windowContent.AddAttribute(187, "value", template.Number);
                        windowContent.AddContent(188, template.Template);
                        windowContent.CloseElement();
                    }
                    windowContent.CloseElement();
                    windowContent.CloseElement();

                    windowContent.OpenElement(189, "div");
                    windowContent.AddAttribute(190, "class", "input-group mt-1");
                    windowContent.OpenElement(191, "select");
                    windowContent.AddAttribute(192, "class", "custom-select");
                    windowContent.AddAttribute(193, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectedChangeForTemplateQuestion));
                    // Disabled when the browsed template has no questions.
                    // OnSelectedChangeExisitingTemplate has then set SelectedTemplateQuestionId to
                    // 0.
                    windowContent.AddAttribute(194, "disabled", existingQuestionList.Questions.Count == 0);
                    foreach (var question in existingQuestionList.Questions)
                    {
                        windowContent.OpenElement(195, "option");
                        // The value is the TemplateQuestionId that
                        // OnSelectedChangeForTemplateQuestion parses back.
                        windowContent.AddAttribute(196, "value", question.TemplateQuestionId);
                        // Each option is labelled with the question's heading in the current
                        // language.
                        windowContent.AddContent(197, existingQuestionList.QuestionsHeading.FirstOrDefault(x => x.TemplateQuestionId == question.TemplateQuestionId && x.LanguageID == LangManager.SelectedLanguage.LCID)?.QuestionHeading);
                        windowContent.CloseElement();
                    }
                    windowContent.CloseElement();
                    windowContent.CloseElement();

                    windowContent.OpenElement(198, "div");
                    windowContent.AddAttribute(199, "class", "input-group mt-1");
                    windowContent.OpenElement(200, "button");
                    windowContent.AddAttribute(201, "class", "btn btn-secondary custom-save-btn");
                    windowContent.AddAttribute(202, "type", "button");
                    // Copies the chosen question into the edit buffer. It does nothing while
                    // SelectedTemplateQuestionId is 0.
                    windowContent.AddAttribute(203, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddExsitingQuestion));
                    windowContent.AddContent(204, SharedLoc["save"].Value);
                    windowContent.CloseElement();
                    windowContent.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
