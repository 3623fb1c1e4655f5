/*
 * Calls ChangeSelfPassword's OK-button handler directly in process, with no hosted site. The
 * constructor points Global_asax at a TestDatabase and loads a site row with a password policy:
 * length 8, a number, mixed case, and no user name, first name or last name. It also adds two
 * users, anna1 and bo2, with stored passwords. ClickChange builds an HttpContext whose session
 * holds the user, creates the page's control fields, fills the three text boxes, runs the handler
 * and returns the page. The tests read the page's labels and the stored InitialPassword of both
 * users. Two further tests call Global_asax's complexity check and password store directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using FenvoRo.Mono;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests
{
    // Changing one's own password on ChangeSelfPassword, driven in process behind the licence check: a logged-in
    // user in the session as a licensed site holds him, the site's password policy, the page's own OK button.
    [Collection("Global_asax")]
    public class ChangeSelfPasswordTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public ChangeSelfPasswordTests()
        {
            // Puts the application path and virtual path into AppDomain data, rooted at the temp
            // folder, so the System.Web types built below find an application root outside a web
            // host.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // userManagement and objEventLog are static on Global_asax and shared by the whole
            // collection. Each construction points them at this test's database file and an
            // Application event log source.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            // the site's password policy as its settings row holds it
            db.LoadSite("UseLoginFrom = " + (int)LoginFrom.Database + ", RequireMinimumLength = 1, MinimumPasswordLength = 8, RequireNumeric = 1, RequireCapitalAndNonCapital = 1, " +
                "DoNotContainUsername = 1, DoNotContainFirstName = 1, DoNotContainLastName = 1");
            // The SLI rows give the first and last names (Anna Berg, Bo Holm) that the name rules
            // test against. The Students rows link to them through SLI_ID.
            db.Execute("INSERT INTO SLI (ID, SLI_ID_Student, GivenName, SurName) VALUES (1, 'anna1', 'Anna', 'Berg'), (2, 'bo2', 'Bo', 'Holm');" +
                       "INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, InitialPassword) VALUES (1, 'anna1', 'SCHOOL', 'Anna Berg', 'Old-Pass-1');" +
                       "INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, InitialPassword) VALUES (2, 'bo2', 'SCHOOL', 'Bo Holm', 'Old-Pass-2');");
        }

        public void Dispose() => db.Dispose();

        private ChangeSelfPassword ClickChange(string userName, string oldPassword, string newPassword, string repeat)
        {
            var page = new ChangeSelfPassword();
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "FenvoRo/ChangeSelfPassword.aspx", "", new StringWriter()));
            // The session lives in memory with id "s", a 20-minute timeout and cookie mode. The
            // page reads the logged-in user from its UserVariables key.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserVariables"] = new UserVariables { UserName = userName, Domain = "SCHOOL", WebSiteID = 0, LanguageID = LanguageTypes.en };
            HttpContext.Current = context;
            // Page.SetContext is not public, so reflection hands the built context to the page.
            // Without it, the page's Session and Request would not come from this context.
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });

            // The page's controls are fields that markup parsing would normally fill. With no
            // markup, each control field whose type has a parameterless constructor is created
            // here, so the handler and the Field reads below find objects instead of null.
            foreach (var field in typeof(ChangeSelfPassword).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.FieldType.IsSubclassOf(typeof(System.Web.UI.Control)) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
            }
            Field<TextBox>(page, "ChangeYourPasswordOldPass").Text = oldPassword;
            Field<TextBox>(page, "ChangeYourPasswordNewPass").Text = newPassword;
            Field<TextBox>(page, "ChangeYourPasswordNewPassRepeat").Text = repeat;

            // The handler is invoked while a PageSynchronizationContext is current, and that
            // context's Run is called afterwards, so the page is read only after both. The finally
            // block restores the previous context even when Invoke throws.
            var previous = SynchronizationContext.Current;
            var requestContext = new PageSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(requestContext);
            try
            {
                typeof(ChangeSelfPassword).GetMethod("ChangePassword_OKButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });
                requestContext.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return page;
        }

        /// <summary>
        /// Reads a non-public instance field by name. A wrong name makes GetField return null, and
        /// the call then throws a NullReferenceException.
        /// </summary>
        internal static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Reads the password through its own connection with a parameter for the user name.
        /// Convert.ToString turns a null or DBNull result into an empty string.
        /// </summary>
        private string StoredPassword(string userName)
        {
            using (var connection = new SqlConnection("Data Source=" + db.File))
            {
                connection.Open();
                var command = new SqlCommand("SELECT InitialPassword FROM Students WHERE Studienr = @u", connection);
                command.Parameters.AddWithValue("@u", userName);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        [Fact]
        public void A_new_password_that_keeps_the_policy_is_stored_for_the_user_and_no_one_else()
        {
            var page = ClickChange("anna1", "Old-Pass-1", "Sommer2026x", "Sommer2026x");

            Assert.Equal("password_changed_successfully", Field<Label>(page, "ConfirmText").Text);
            // A checked CloseConfirm goes with success; the refusal test below expects it
            // unchecked.
            Assert.True(Field<CheckBox>(page, "CloseConfirm").Checked);
            Assert.Equal("Sommer2026x", StoredPassword("anna1"));
            // bo2 still has Old-Pass-2, so the update touched only anna1's row.
            Assert.Equal("Old-Pass-2", StoredPassword("bo2"));
        }

        [Fact]
        public void A_new_password_that_breaks_the_policy_is_refused_and_not_stored()
        {
            // "short" has 5 characters, so it fails the 8-character rule; the test checks only
            // that rule's text among those returned.
            var page = ClickChange("bo2", "Old-Pass-2", "short", "short");

            Assert.Equal("error__password_not_strong_enough", Field<Label>(page, "ConfirmHeaderText").Text);
            // the key of the rule, which has no text here, with the policy's length put in
            Assert.Contains("the_password_must_be_at_least_8_characters_long", Field<Label>(page, "ConfirmText").Text);
            // The refusal leaves CloseConfirm unchecked and keeps the stored password.
            Assert.False(Field<CheckBox>(page, "CloseConfirm").Checked);
            Assert.Equal("Old-Pass-2", StoredPassword("bo2"));
        }

        [Fact]
        public void A_repeat_that_differs_is_refused_before_the_policy()
        {
            // Sommer2026x and Sommer2026y would each pass the policy, so the mismatched repeat is
            // the only reason for the refusal.
            var page = ClickChange("anna1", "Old-Pass-1", "Sommer2026x", "Sommer2026y");

            Assert.Equal("the_password_entered_are_not_identical", Field<Label>(page, "ConfirmText").Text);
            Assert.Equal("Old-Pass-1", StoredPassword("anna1"));
        }

        [Fact]
        public async System.Threading.Tasks.Task The_policy_names_each_rule_a_password_breaks()
        {
            // Sommer2026x has 11 characters, a digit and both cases, and contains none of anna1,
            // Anna or Berg, so no rule is named and the result is empty.
            Assert.Equal("", await Global_asax.TestPasswordComplexity("Sommer2026x", "anna1", 0));

            // anna1berg is 9 characters long with a digit, so it passes length and number. It
            // fails mixed case, and it contains anna1 and, ignoring case, Anna and Berg, so four
            // rule keys come back joined by <br> in this order.
            string broken = await Global_asax.TestPasswordComplexity("anna1berg", "anna1", 0);
            Assert.Equal(new[] { "the_password_must_contain_both_capital_and_small_letters", "the_password_must_not_contain_your_username",
                "the_password_must_not_contain_your_first_name", "the_password_must_not_contain_your_last_name" }, broken.Split(new[] { "<br>" }, StringSplitOptions.None));

            // Sommerfugl has 10 characters and both cases but no digit, so exactly one rule key is
            // returned with no separator.
            Assert.Equal("the_password_must_contain_a_number", await Global_asax.TestPasswordComplexity("Sommerfugl", "anna1", 0));
        }

        [Fact]
        public async System.Threading.Tasks.Task Storing_a_password_for_an_unknown_user_is_refused()
        {
            // nobody has no Students row, so storing a password for that name throws an exception
            // with the UserNotFound code.
            var ex = await Assert.ThrowsAsync<ELDANOR.UMSException>(() => Global_asax.InsertPasswordIntoDB("nobody", "Sommer2026x"));
            Assert.Equal(ELDANOR.UMSExceptionCode.UserNotFound, ex.ExceptionCode);
        }
    }
}
