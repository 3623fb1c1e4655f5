/*
 * Drives the running site end to end through a Browser, posting forms as a user would and then
 * checking the result both in the page that comes back and in the database through Query.
 * Evaluation builds the setup most tests start from: a department with a division, a chief and a
 * faculty member imported from a workbook, an active template, and the faculty member's response
 * id read back from the database, with passwords added so SignIn can log either user in. A test
 * then goes from Evaluation to SignIn or Submitted, and then to the page it checks. Tests that
 * need an unrelated employee call Evaluation a second time and use that call's users. Some tests
 * also reach stores beside the site's database, under site.RunFolder: the mail pickup folder and
 * the separate caps.db SQLite file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SelfEvaluation.Domain.Entities;
using Xunit;

namespace SelfEvaluation.Tests
{
    // the response, queue, template, user, reminder, report and lookup pages, against the site that start.sh serves
    public partial class SiteTests
    {
        /// <summary>
        /// the ids and logins one Evaluation call made; the ids are kept as strings because they
        /// are pasted straight into addresses, form values and SQL text
        /// </summary>
        private class Evaluated
        {
            public string DepartmentId, Chief, Faculty, ResponseId;
        }

        // a department with a division, its chief and a faculty member under him, and an active template that gives him a response
        private Evaluated Evaluation(Browser admin, string template = null)
        {
            // the department is used by name in the workbook's user rows and by id, looked up
            // through IdOf, in the posts below
            var department = CreateDepartment(admin);
            var e = new Evaluated { DepartmentId = IdOf(admin, "department", department), Chief = Data.Unique("chief"), Faculty = Data.Unique("fac") };
            var division = Data.Unique("Division");
            // the division is saved before the import because both user rows name it
            admin.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "hfDepartmentId", e.DepartmentId }, { "tbDivisionName", division }, { "btnSaveDivision", "Save" } });
            // the faculty row passes the chief as its last argument, which makes the chief his
            // reviewer and delegate; the review, print, download and user-deletion tests all rely
            // on that link
            admin.Post("Admin/Users/Import.aspx", new Dictionary<string, string> { { "btnImportUsers", "Import" } }, "fuUserFile", "users.xlsx",
                UsersWorkbook(UserRow(e.Chief, "Division Chief", department, division), UserRow(e.Faculty, "Faculty", department, division, e.Chief)));
            // the default template has one single-line text object with one text box; the ids in
            // the posted JSON are negative, and TitleField's pattern allows digits only, so the
            // field the site renders carries a different, non-negative id
            template = template ?? "[{\"id\":-1,\"objectType\":\"SingleLineTextObject\",\"objectKey\":\"title\",\"position\":1,\"properties\":{\"labelText\":\"Current title\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-2,\"fieldType\":\"TextBoxField\",\"key\":\"title\",\"properties\":{\"width\":300}}}]";
            // saving the template as Active for the department is what gives the faculty member a
            // response; the next query depends on it
            admin.Post("Evaluations/Build.aspx", new Dictionary<string, string>
            {
                { "hfFormObjectsJson", template }, { "hfLastFormScopeUniqueId", "2" }, { "ddlDepartment", e.DepartmentId },
                { "ddlYear", "2026" }, { "ddlReviewType", "Annual" }, { "ddlStatus", "Active" }, { "btnSaveForm", "Save" }
            });
            // the response is found through the faculty member's login, because the test never
            // learns his user id
            e.ResponseId = Query("SELECT r.Id FROM Responses r JOIN Users u ON u.Id = r.UserId WHERE u.Login = '" + e.Faculty + "'").ToString();
            // the passwords are added after the import, once the users exist, and every SignIn
            // below uses exactly these pairs
            site.AddPassword(e.Chief, "Chief-pass-1");
            site.AddPassword(e.Faculty, "Faculty-pass-1");
            return e;
        }

        private Browser SignIn(string login, string password)
        {
            // a new Browser for each sign-in keeps each user's session apart, so a test can act as
            // several users side by side
            var browser = site.Browser();
            // the result of the login post is not checked here
            browser.Post("Login.aspx", new Dictionary<string, string> { { "tbLogin", login }, { "tbPassword", password }, { "btnLogin", "Sign in" } });
            return browser;
        }

        // the input of the template's one field is named after the field's id
        private static string TitleField(Browser faculty, Evaluated e)
        {
            // group 1 is the whole name attribute, naming-container prefix included, so the caller
            // can post the value under the exact name the page expects; with two or more fields
            // only the first match is taken
            return Regex.Match(faculty.Get("EditResponse.aspx?responseId=" + e.ResponseId).Body, "name=\"([^\"]*\\$Field\\d+)\"").Groups[1].Value;
        }

        private Browser Submitted(Evaluated e, string title)
        {
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            // TitleField loads the edit page first, and the submit is then posted with the field's
            // current name
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { TitleField(faculty, e), title }, { "btnSubmitTop", "Submit" } });
            return faculty;
        }

        private static string PostBackTarget(Browser browser, string control)
        {
            // link buttons render as __doPostBack calls whose quotes come HTML-encoded as &#39;;
            // the capture is the full id that ends in the control's name, and posting it as
            // __EVENTTARGET fires that link; it reads browser.Body, so the page must be loaded
            // before the call
            return Regex.Match(browser.Body, "__doPostBack\\(&#39;([^&]*" + control + ")&#39;").Groups[1].Value;
        }

        [Fact]
        public void TheOwnerFillsInAndSubmitsHisEvaluationWhichIsThenClosedToEditing()
        {
            var e = Evaluation(Administrator());
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            var field = TitleField(faculty, e);
            // Save keeps the response In Progress; the answer is logged twice, once as the raw
            // form values and once as the save
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { field, "Associate Professor" }, { "btnSaveTop", "Save" } });
            Assert.Equal("In Progress", Query("SELECT Status FROM Responses WHERE Id = " + e.ResponseId));
            Assert.Equal("Associate Professor", Query("SELECT StringValue FROM ResponseValues WHERE ResponseId = " + e.ResponseId));
            Assert.Equal(2L, Query("SELECT COUNT(*) FROM AuditEntries WHERE Action IN ('RawFormValues', 'SaveResponse') AND Data LIKE '%Associate Professor%'"));

            // Submit, unlike Save, ends on a redirect to the faculty profile and hands the
            // response to the Review task
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { field, "Professor" }, { "btnSubmitTop", "Submit" } });
            Assert.Equal("/FacultyProfile.aspx", faculty.Location);
            Assert.Equal("Review", Query("SELECT WorkflowTask FROM Responses WHERE Id = " + e.ResponseId));
            // after the submit, the owner's own edit page refuses changes
            Assert.Contains("cannot be edited futher", faculty.Get("EditResponse.aspx?responseId=" + e.ResponseId).Body);
            // the chief reviews this response but still may not open its edit page
            Assert.Contains("This is not your evaluation", SignIn(e.Chief, "Chief-pass-1").Get("EditResponse.aspx?responseId=" + e.ResponseId).Body);
        }

        [Fact]
        public void AnAutosaveThatWouldClearEveryAnswerIsNotSaved()
        {
            var e = Evaluation(Administrator());
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            var field = TitleField(faculty, e);
            // action=SaveValues is the autosave path, which answers with a message instead of a
            // redirect
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "action", "SaveValues" }, { field, "Professor" } });
            Assert.Contains("Response saved successfully", faculty.Body);
            // the template has only this one field, so emptying it would clear every answer; the
            // earlier value must survive, and the refusal is logged once under the faculty member
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "action", "SaveValues" }, { field, "" } });
            Assert.Equal("Professor", Query("SELECT StringValue FROM ResponseValues WHERE ResponseId = " + e.ResponseId));
            Assert.Equal(1L, Query("SELECT COUNT(*) FROM AuditEntries WHERE Action = 'PreventClearingValues' AND UserId = (SELECT Id FROM Users WHERE Login = '" + e.Faculty + "')"));
        }

        [Fact]
        public void AnAutosaveByAnotherUserIntoTheOwnersEvaluationIsNotSaved()
        {
            var e = Evaluation(Administrator());
            // the field name is read from the owner's page, because the chief posts the same name
            // the owner would
            var field = TitleField(SignIn(e.Faculty, "Faculty-pass-1"), e);
            var chief = SignIn(e.Chief, "Chief-pass-1");
            chief.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "action", "SaveValues" }, { field, "Professor" } });
            Assert.DoesNotContain("Response saved successfully", chief.Body);
            // no audit entry at all under the chief, so the refused autosave is not logged as a
            // save either
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM AuditEntries WHERE UserId = (SELECT Id FROM Users WHERE Login = '" + e.Chief + "')"));
        }

        [Fact]
        public void TheFacultyQueueRecallsASubmittedEvaluation()
        {
            var e = Evaluation(Administrator());
            var faculty = Submitted(e, "Professor");
            faculty.Get("FacultyProfile.aspx");
            // once submitted, the profile offers no edit link
            Assert.DoesNotContain("EditResponse.aspx", faculty.Body);

            // PostBackTarget reads the profile page loaded just above and fires its recall link
            faculty.Post("FacultyProfile.aspx", new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(faculty, "lbRecallLink") } });
            // recall moves the response to Revise, and the profile links to the edit page again
            Assert.Equal("Revise", Query("SELECT WorkflowTask FROM Responses WHERE Id = " + e.ResponseId));
            Assert.Contains("EditResponse.aspx?responseId=" + e.ResponseId, faculty.Body);
        }

        [Fact]
        public void TheReviewerCompletesTheEvaluationAndTheAdministratorReopensIt()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            // the second evaluation only supplies a chief from another department, whose view must
            // end on the permission error
            var other = Evaluation(admin);
            Submitted(e, "Professor");
            Assert.Equal("/Error.aspx?errorKey=permissionError", SignIn(other.Chief, "Chief-pass-1").Get("ViewResponse.aspx?responseId=" + e.ResponseId).Location);

            var chief = SignIn(e.Chief, "Chief-pass-1");
            // Complete with no comment does not redirect and leaves the task at Review
            chief.Post("ViewResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "btnMoveNextTop", "Complete" } });
            Assert.Null(chief.Location);
            Assert.Equal("Review", Query("SELECT WorkflowTask FROM Responses WHERE Id = " + e.ResponseId));
            // with a comment text the same button completes the response and returns the chief to
            // his queue
            chief.Post("ViewResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "tbCommentText", "Well done" }, { "btnMoveNextTop", "Complete" } });
            Assert.Equal("/DelegateQueue.aspx", chief.Location);
            Assert.Equal("Completed", Query("SELECT Status FROM Responses WHERE Id = " + e.ResponseId));

            // the administrator's reopen puts the completed response back at Review and sends him
            // to the system queue
            admin.Post("ViewResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "btnReopenTop", "Reopen" } });
            Assert.Equal("/SystemQueue.aspx", admin.Location);
            Assert.Equal("Review", Query("SELECT WorkflowTask FROM Responses WHERE Id = " + e.ResponseId));
        }

        [Fact]
        public void AReviewersDraftCommentIsSavedWithItsRevisionsAndShownOnlyToHim()
        {
            var e = Evaluation(Administrator());
            var faculty = Submitted(e, "Professor");
            var chief = SignIn(e.Chief, "Chief-pass-1");
            chief.Post("ViewResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "tbCommentText", "A strong year" }, { "btnSaveTop", "Save" } });
            var commentId = Query("SELECT Id FROM Comments WHERE ResponseId = " + e.ResponseId).ToString();
            // posting hfCommentId with the first comment's id updates that comment instead of
            // adding another, and each save adds a revision, hence two
            chief.Post("ViewResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "hfCommentId", commentId }, { "tbCommentText", "A very strong year" }, { "btnSaveTop", "Save" } });

            Assert.Equal("A very strong year", Query("SELECT Text FROM Comments WHERE Id = " + commentId));
            Assert.Equal(2L, Query("SELECT COUNT(*) FROM CommentRevisions WHERE CommentId = " + commentId));
            Assert.Contains("A very strong year", chief.Get("ViewResponse.aspx?responseId=" + e.ResponseId).Body);
            // the draft is shown to the reviewer who wrote it but not to the owner
            Assert.DoesNotContain("A very strong year", faculty.Get("ViewResponse.aspx?responseId=" + e.ResponseId).Body);
        }

        [Fact]
        public void AReviewerSavesHisCommentWithTheCommentButtonsEditsAndSubmitsItAndTheAdministratorReadsItOnlyThen()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            Submitted(e, "Professor");
            var chief = SignIn(e.Chief, "Chief-pass-1");
            // the scripted page fills the form and clicks the dedicated comment save button, with
            // the comment marked visible to the faculty member
            chief.Open("ViewResponse.aspx?responseId=" + e.ResponseId).Set("tbCommentText", "Please add your grants.").Set("cbVisibleToFacultyMember", "on")
                .Click("input[id$='btnSaveComment']");
            var commentId = Query("SELECT Id FROM Comments WHERE ResponseId = " + e.ResponseId).ToString();
            Assert.Equal((long)CommentStatus.Saved, Query("SELECT Status FROM Comments WHERE Id = " + commentId));
            var page = chief.Open("ViewResponse.aspx?responseId=" + e.ResponseId);
            Assert.Contains("Please add your grants.", page.Body);
            // a saved comment is still hidden from the administrator, even though it is marked
            // visible to the faculty member
            Assert.DoesNotContain("Please add your grants.", admin.Get("ViewResponse.aspx?responseId=" + e.ResponseId).Body);

            // the edit link sits in the table row tagged with the comment's id; submitting after
            // the edit keeps the same comment, with a second revision and the Submitted status
            page.Click("tr[data-comment-id='" + commentId + "'] a[id*='lbEdit']").Set("tbCommentText", "Please add your grants and patents.").Click("input[id$='btnSubmitComment']");
            Assert.Equal(1L, Query("SELECT COUNT(*) FROM Comments WHERE ResponseId = " + e.ResponseId));
            Assert.Equal((long)CommentStatus.Submitted, Query("SELECT Status FROM Comments WHERE Id = " + commentId));
            Assert.Equal(2L, Query("SELECT COUNT(*) FROM CommentRevisions WHERE CommentId = " + commentId));
            // only the submitted comment reaches the administrator's view
            Assert.Contains("Please add your grants and patents.", admin.Get("ViewResponse.aspx?responseId=" + e.ResponseId).Body);
        }

        [Fact]
        public void OneEvaluationIsPrintedAsPageAndPdfAndSeveralAsAZipOfPdfs()
        {
            var admin = Administrator();
            var first = Evaluation(admin);
            var second = Evaluation(admin);
            // only the first evaluation is submitted, and the second is still printed below
            Submitted(first, "Clinical Professor");

            Assert.Contains("Clinical Professor", admin.Get("PrintResponse.aspx?responseId=" + first.ResponseId).Body);
            admin.Get("PrintResponse.aspx?responseId=" + first.ResponseId + "&mode=pdf");
            // a PDF file starts with the four ASCII bytes %PDF
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(admin.Bytes, 0, 4));
            // with no responseId the print page sends the user to the generic error page
            Assert.Equal("/Error.aspx", admin.Get("PrintResponse.aspx").Location);

            // several responses are printed by passing their ids comma-separated
            admin.Get("Admin/Evaluations/PrintResponses.aspx?responseIds=" + first.ResponseId + "," + second.ResponseId);
            var zip = Encoding.ASCII.GetString(admin.Bytes);
            // a zip archive starts with PK, and its entry names are stored uncompressed, so each
            // PDF's name can be found in the raw bytes; each name is built from Evaluation-E and
            // the faculty login
            Assert.StartsWith("PK", zip);
            Assert.Contains("Evaluation-E" + first.Faculty + ".pdf", zip);
            Assert.Contains("Evaluation-E" + second.Faculty + ".pdf", zip);
        }

        [Fact]
        public void AnEvaluationIsPrintedByItsOwnerAndReviewerButNotByAnotherEmployee()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            var other = Evaluation(admin);
            var faculty = Submitted(e, "Clinical Professor");

            Assert.Contains("Clinical Professor", faculty.Get("PrintResponse.aspx?responseId=" + e.ResponseId).Body);
            Assert.Contains("Clinical Professor", SignIn(e.Chief, "Chief-pass-1").Get("PrintResponse.aspx?responseId=" + e.ResponseId).Body);
            // the stranger is the other evaluation's faculty member, with no link to this response
            var stranger = SignIn(other.Faculty, "Faculty-pass-1");
            Assert.Equal("/Error.aspx?errorKey=permissionError", stranger.Get("PrintResponse.aspx?responseId=" + e.ResponseId).Location);
            // the pdf mode is checked separately, since it returns bytes instead of the page
            Assert.Equal("/Error.aspx?errorKey=permissionError", stranger.Get("PrintResponse.aspx?responseId=" + e.ResponseId + "&mode=pdf").Location);
        }

        [Fact]
        public void TheCvOfAnEvaluationIsDownloadedByItsOwnerAndReviewerButNotByAnotherEmployee()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            var other = Evaluation(admin);
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            // the file goes up in the same multipart post as the submit, under the
            // fuCurriculumVitae field
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { TitleField(faculty, e), "Professor" }, { "btnSubmitTop", "Submit" } },
                "fuCurriculumVitae", "cv.txt", Encoding.UTF8.GetBytes("Honors\nTeacher of the year\n"));
            var download = "File/Download.ashx?responseId=" + e.ResponseId;

            OnlyOwnerAndReviewerGet(e, other, faculty, download, "Teacher of the year");
        }

        // the address answers the evaluation's owner and its reviewer (the chief) with the text, and sends another employee to the permission error
        private void OnlyOwnerAndReviewerGet(Evaluated e, Evaluated other, Browser owner, string address, string text)
        {
            Assert.Contains(text, owner.Get(address).Body);
            Assert.Contains(text, SignIn(e.Chief, "Chief-pass-1").Get(address).Body);
            var stranger = SignIn(other.Faculty, "Faculty-pass-1");
            Assert.Equal("/Error.aspx?errorKey=permissionError", stranger.Get(address).Location);
            // the stranger's redirected response must not carry the file's text either
            Assert.DoesNotContain(text, stranger.Body);
        }

        [Fact]
        public void AnAttachedFileIsDownloadedByItsOwnerAndReviewerButNotByAnotherEmployee()
        {
            var admin = Administrator();
            // a two-object template: the same text box as the default, then a file upload object,
            // so the edit page renders two fields in position order
            var e = Evaluation(admin, "[{\"id\":-1,\"objectType\":\"SingleLineTextObject\",\"objectKey\":\"title\",\"position\":1,\"properties\":{\"labelText\":\"Current title\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-2,\"fieldType\":\"TextBoxField\",\"key\":\"title\",\"properties\":{\"width\":300}}},"
                + "{\"id\":-3,\"objectType\":\"FileUploadObject\",\"objectKey\":\"grants\",\"position\":2,\"properties\":{\"labelText\":\"Grants\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-4,\"fieldType\":\"FileUploadField\",\"key\":\"grants\",\"properties\":{\"width\":300}}}]");
            var other = Evaluation(admin);
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            // each match captures only a field's numeric id; fields[0] is the text box and
            // fields[1] the upload
            var fields = Regex.Matches(faculty.Get("EditResponse.aspx?responseId=" + e.ResponseId).Body, "name=\"[^\"]*\\$Field(\\d+)\"");
            // here the fields are posted under the bare name Field plus id, not under the full
            // prefixed name TitleField returns
            faculty.Post("EditResponse.aspx?responseId=" + e.ResponseId, new Dictionary<string, string> { { "Field" + fields[0].Groups[1].Value, "Professor" }, { "btnSubmitTop", "Submit" } },
                "Field" + fields[1].Groups[1].Value, "grants.txt", Encoding.UTF8.GetBytes("Research grant R01"));
            // an attachment is addressed by the response id together with the upload field's id
            var download = "Admin/Evaluations/ResponseAttachmentDownload.ashx?responseId=" + e.ResponseId + "&fieldId=" + fields[1].Groups[1].Value;

            OnlyOwnerAndReviewerGet(e, other, faculty, download, "Research grant R01");
            // a field id the response has no file for gets a 404, even for the owner
            Assert.Equal(404, faculty.Get("Admin/Evaluations/ResponseAttachmentDownload.ashx?responseId=" + e.ResponseId + "&fieldId=999").Status);
        }

        [Fact]
        public void ATemplateIsCopiedOnceForAYearAndOnlyAPendingOneIsDeleted()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            var evaluationId = Query("SELECT Id FROM Evaluations WHERE DepartmentId = " + e.DepartmentId).ToString();
            // each call reopens the template list and copies the template into the same
            // department, for the next year and the same review type
            ScriptedPage Copy() => admin.Open("Admin/Evaluations/List.aspx").Click("tr[data-id='" + evaluationId + "'] a.copy")
                .Set("ddlDepartmentForCopy", e.DepartmentId).Set("ddlYearForCopy", "2027").Set("ddlReviewTypeForCopy", "Annual").Click("input[id$='btnCopyEvaluation']");
            Copy();
            // the copy is created with the Pending status
            var copyId = Query("SELECT Id FROM Evaluations WHERE DepartmentId = " + e.DepartmentId + " AND Year = 2027 AND Status = 'Pending'").ToString();
            // the template's one form object is copied along with it
            Assert.Equal(1L, Query("SELECT COUNT(*) FROM FormObjects WHERE EvaluationId = " + copyId));
            // a second copy for the same department, year and review type is refused
            Assert.Contains("There is already an evaluation template", Copy().Body);

            // the original template is Active, so its delete is refused
            Assert.Contains("can only be deleted when it has a status of pending", admin.Open("Admin/Evaluations/List.aspx").Click("tr[data-id='" + evaluationId + "'] a.delete").Body);
            admin.Open("Admin/Evaluations/List.aspx").Click("tr[data-id='" + copyId + "'] a.delete");
            // deleting the Pending copy leaves only the original for the department
            Assert.Equal(1L, Query("SELECT COUNT(*) FROM Evaluations WHERE DepartmentId = " + e.DepartmentId));
        }

        [Fact]
        public void AUserIsDeletedOnlyWhenHeTookNoPartAndTheAdministratorImpersonatesAnother()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            var chiefId = Query("SELECT Id FROM Users WHERE Login = '" + e.Chief + "'").ToString();
            admin.Post("Admin/Users/List.aspx", new Dictionary<string, string> { { "hfUserId", chiefId }, { "btnDeleteUser", "Delete" } });
            // the chief is the faculty member's delegate, so he cannot be deleted
            Assert.Contains("configured as the delegate to one or more users", admin.Body);

            var facultyId = Query("SELECT Id FROM Users WHERE Login = '" + e.Faculty + "'").ToString();
            admin.Post("Admin/Users/List.aspx", new Dictionary<string, string> { { "hfUserId", facultyId }, { "btnDeleteUser", "Delete" } });
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM Users WHERE Login = '" + e.Faculty + "'"));
            // the faculty member is deleted, and his response goes with him
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM Responses WHERE Id = " + e.ResponseId));

            admin.Get("Admin/Users/List.aspx");
            // the chief's table row is cut out first, Singleline so .*? spans the row's lines and
            // stops at its first closing tag, so the impersonate link found next belongs to the
            // chief and not to another user
            var row = Regex.Match(admin.Body, "<tr[^>]*data-id=\"" + chiefId + "\".*?</tr>", RegexOptions.Singleline).Value;
            admin.Post("Admin/Users/List.aspx", new Dictionary<string, string> { { "__EVENTTARGET", Regex.Match(row, "__doPostBack\\(&#39;([^&]*lbImpersonate)&#39;").Groups[1].Value } });
            // impersonating ends on the login page, which then forwards to the profile of the user
            // now signed in
            Assert.Equal("/Login.aspx", admin.Location);
            Assert.Equal("/FacultyProfile.aspx", admin.Get("Login.aspx").Location);
            // the profile's user name label shows the chief's login, so the administrator's
            // session now acts as the chief
            Assert.Contains("<span id=\"ctl00_pageBodyContentPlaceHolder_lblUsername\">" + e.Chief + "</span>", admin.Get("FacultyProfile.aspx").Body);
        }

        [Fact]
        public void RemindersNeedADepartmentAndListTheUsersTheyCouldNotReach()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            // emptying the faculty member's email makes him a user the reminder cannot reach
            Query("UPDATE Users SET Email = '' WHERE Login = '" + e.Faculty + "'");
            var page = admin.Open("Admin/Reminders/Reminders.aspx").Set("ddlDepartment", e.DepartmentId).Set("cbSubmitters", "on").Click("input[id$='btnSendReminders']");
            Assert.Contains("The reminders were sent.", page.Body);
            // such a user is listed with an empty email cell and Missing; his last name is Last
            // followed by his login
            Assert.Contains("Last" + e.Faculty + "</td><td></td><td>Missing</td>", page.Body);

            var login = Data.Unique("fadmin");
            // a Faculty Administrator is inserted straight into the Users table and given the
            // department of the evaluation
            Query("INSERT INTO Users (Login, Email, FirstName, LastName, UserType, CanBeLinkedUser, ExcludeFromWorkflow, EvaluationRequired, DepartmentId) VALUES ('" + login + "', 'a@example.org', 'F', 'A', 'Faculty Administrator', 0, 1, 'No', " + e.DepartmentId + ")");
            site.AddPassword(login, "Admin-pass-2");
            var facultyAdmin = SignIn(login, "Admin-pass-2");
            // without a chosen department, his reminder is refused with a message
            Assert.Contains("You must select a department for this reminder.", facultyAdmin.Open("Admin/Reminders/Reminders.aspx").Set("cbSubmitters", "on").Click("input[id$='btnSendReminders']").Body);
        }

        [Fact]
        public void AReminderIsDeliveredIntoThePickupFolderOfTheSite()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            // the department's drop-down posts back the page with its templates' text boxes, then the reminders are sent
            var page = admin.Open("Admin/Reminders/Reminders.aspx").Set("ddlDepartment", e.DepartmentId).Set("cbSubmitters", "on").Click("input[id$='btnSendReminders']");
            Assert.Contains("The reminders were sent.", page.Body);
            Assert.DoesNotContain("Last" + e.Faculty + "</td>", page.Body);
            // Assert.Single with a predicate passes when exactly one file matches, so mail left by
            // other tests in the shared folder is ignored; the match needs the faculty login in
            // the To header and his full name in the greeting
            Assert.Single(Directory.GetFiles(Path.Combine(site.RunFolder, "site/App_Data/mail"), "*.eml"),
                mail => File.ReadAllText(mail).Contains("To: " + e.Faculty + "@example.org") && File.ReadAllText(mail).Contains("<p>Dear First Last" + e.Faculty + ",</p>"));
        }

        [Fact]
        public void WorkflowProgressShowsEachEvaluationAtItsStep()
        {
            var admin = Administrator();
            var e = Evaluation(admin);
            Submitted(e, "Professor");
            // ddlShowUsers Yes adds a row for each user under the count row of his step
            admin.Post("Admin/Reports/WorkflowProgress.aspx", new Dictionary<string, string> { { "ddlDepartment", e.DepartmentId }, { "ddlYear", "2026" }, { "ddlShowUsers", "Yes" }, { "btnRun", "Run" } });
            // the submitted response counts once under the chief's step, and the next row, at
            // level3, names the faculty member
            Assert.Matches("At Division Chief</td><td class=\"count\">1</td>\\s*</tr><tr class=\"level3\">\\s*<td>First Last" + e.Faculty, admin.Body);
            // the step before starting has a count of zero
            Assert.Matches("Not Started</td><td class=\"count\">0</td>", admin.Body);
        }

        [Fact]
        public void CapsApplicantsAreFoundByNameAndReadWithTheirApprovedTitles()
        {
            var name = Data.Unique("Zed");
            // caps.db is a separate SQLite file under the run folder, so rows are written to it
            // directly before the site reads them
            using (var caps = new SqliteConnection("Data Source=" + Path.Combine(site.RunFolder, "site/App_Data/caps.db")))
            {
                caps.Open();
                var insert = caps.CreateCommand();
                // both applicants share the unique prefix, so one last-name search finds just the
                // two; only applicant 9001 gets request and processing rows
                insert.CommandText = "INSERT INTO Applicants (ApplicantID, FirstName, LastName, DOB) VALUES (9001, 'Ann', '" + name + "a', '1980-04-02 00:00:00'), (9002, 'Bo', '" + name + "b', '1975-11-30 00:00:00');"
                    + "INSERT INTO Requests (RequestID, ApplicantID, RequestDate, RequestedGALROVIATitle, RequestGALROVIATitleType) VALUES (9001, 9001, '2026-01-01', 'Physician', 'Senior');"
                    + "INSERT INTO hmsprocessing VALUES (9001, 'Approved', 'Associate Professor'); INSERT INTO finalprocessing VALUES (9001, 'COMPLETE');";
                insert.ExecuteNonQuery();
            }
            var browser = Administrator();
            browser.Get("Services/SearchCAPS.aspx?first=&last=" + name);
            // the search matches both names through the shared prefix, a before b, and the stored
            // timestamp comes back as a month/day/year date
            Assert.Matches("\"LastName\":\"" + name + "a\",\"DOB\":\"04/02/1980\".*\"LastName\":\"" + name + "b\"", browser.Body);

            browser.Get("Services/getCAPSApplicant.aspx?applicantid=9001");
            // the hospital title joins the requested type and title, and the school title comes
            // from the approved processing row
            Assert.Contains("\"HospitalTitle\":\"Senior Physician\",\"MedSchoolTitle\":\"Associate Professor\"", browser.Body);
            // an unknown applicant id answers with an empty record whose FirstName is null, not an
            // error
            Assert.Contains("\"FirstName\":null", browser.Get("Services/getCAPSApplicant.aspx?applicantid=9999").Body);
        }

        [Fact]
        public void TheDivisionsOfADepartmentAreListedByName()
        {
            var browser = Administrator();
            var departmentId = IdOf(browser, "department", CreateDepartment(browser));
            foreach (var division in new[] { "Surgery", "Cardiology" })
            {
                // the divisions are added in reverse alphabetical order
                browser.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "hfDepartmentId", departmentId }, { "tbDivisionName", division }, { "btnSaveDivision", "Save" } });
            }
            browser.Post("HttpActionHandler.aspx", new Dictionary<string, string> { { "action", "GetDivisionsInDepartment" }, { "departmentId", departmentId } });
            // the answer is a JSON array ordered by name, so Cardiology comes before Surgery even
            // though it was added second
            Assert.Matches("^\\[\\{\"Id\":\\d+,\"Name\":\"Cardiology\".*\"Name\":\"Surgery\".*\\]\\s*$", browser.Body);
        }

        [Fact]
        public void AnErrorIsLoggedWithTheFormValuesAndTheErrorPageShown()
        {
            var browser = Administrator();
            var marker = Data.Unique("marker");
            // the post has no departmentId, so the handler fails; note is an extra form value that
            // lets the logged entry be found
            browser.Post("HttpActionHandler.aspx", new Dictionary<string, string> { { "action", "GetDivisionsInDepartment" }, { "note", marker } });
            Assert.Equal("/Error.aspx", browser.Location);
            var logged = (string)Query("SELECT Data FROM AuditEntries WHERE Action = 'Error' AND Data LIKE '%" + marker + "%'");
            // the message shows the failure comes from reading a nullable value that is empty, and
            // the stored Data holds the posted form values
            Assert.Contains("Nullable object must have a value", logged);
            // the error page the user lands on shows a general message
            Assert.Contains("An error occurred", browser.Get("Error.aspx").Body);
        }
    }
}
