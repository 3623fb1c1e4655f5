/*
 * Tests for the my-info page, driven in process with a student or employee logged in through the
 * site's log-in. Open builds a request with the edit flag, puts the user in the session, and runs
 * the page's private LoadUserInfo. The tests then change controls and call SaveInfo or the note
 * handler. Results are read back from the database through the site's own connection.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Sso;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.UserInfo
{
    // The my-info page (/FenvoRo/_CodeFile/UserInfo/StudentInfo.aspx) driven in process: the info of the student logged in through the
    // log-in page shown and his changes saved, as the site's settings (UMSWebGeneralSettings) offer them.
    [Collection("Global_asax")]
    public class StudentInfoTests : IDisposable
    {
        /// <summary>
        /// The student row for SLI 8 holds the private mail and mobile that the page shows and the
        /// tests change.
        /// </summary>
        private readonly SsoSite site = new SsoSite();

        public StudentInfoTests()
        {
            site.Db.Execute(@"INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fornavne, Efternavn, Adresse, PostNummer, City, PrivateMail, PrivateMobilePhone, UserType)
 VALUES (8, 'student1', 'SCHOOL', 'Sam', 'Student', 'Main Street 1', '8000', 'Aarhus', 'sam@home.test', '11223344', 'student');");
        }

        public void Dispose() => site.Dispose();

        private StudentInfo Open(UserVariables user)
        {
            // EditUserInfo=1 in the query opens the page for editing.
            var context = site.Request("FenvoRo/_CodeFile/UserInfo/StudentInfo.aspx", "EditUserInfo=1");
            context.Session["UserVariables"] = user;
            // The session flag is set to false, with the user, before the page is made.
            context.Session["JegHaderSessions"] = false;
            var page = SsoSite.Open<StudentInfo>(context);
            ((Task)typeof(StudentInfo).GetMethod("LoadUserInfo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null)).GetAwaiter().GetResult();
            return page;
        }

        /// <summary>
        /// Loads the site's settings, filtered when a condition is given, then logs in student1 as
        /// the log-in page does.
        /// </summary>
        private UserVariables Student(string settings = null)
        {
            site.Db.LoadSite(settings);
            return site.Db.LogIn("student1");
        }

        /// <summary>
        /// Convert.ToString turns a missing value into "", so an absent row reads as an empty
        /// string.
        /// </summary>
        private string Read(string sql)
        {
            using (var connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
                return Convert.ToString(new SqlCommand(sql, connection).ExecuteScalar());
        }

        /// <summary>
        /// Returns null if the control is missing or of another type.
        /// </summary>
        private static T Control<T>(StudentInfo page, string id) where T : class => page.FindControl(id) as T;

        [Fact]
        public void The_student_s_info_is_shown_and_his_change_saved()
        {
            var page = Open(Student());
            Assert.Equal("Sam Student", Control<Label>(page, "lblName").Text);
            Assert.Equal("sam@home.test", Control<TextBox>(page, "txtPrivateMail").Text);

            Control<TextBox>(page, "txtPrivateMail").Text = "sam@new.test";
            // Spaces in the number are dropped when it is saved, giving "55667788".
            Control<TextBox>(page, "txtPrivateMobileNumber").Text = "55 66 77 88";
            page.SaveInfo("userinfo").GetAwaiter().GetResult();

            Assert.Equal("sam@new.test", Read("Select PrivateMail From Students Where Studienr = 'student1'"));
            Assert.Equal("55667788", Read("Select PrivateMobilePhone From Students Where Studienr = 'student1'"));
        }

        [Fact]
        public void A_bad_phone_number_is_refused_and_nothing_saved()
        {
            var page = Open(Student());
            Control<TextBox>(page, "txtPrivateMobileNumber").Text = "12ab";
            // The private mobile box is ticked with a number containing letters.
            Control<CheckBox>(page, "chkPrivateMobileNumber").Checked = true;
            page.SaveInfo("userinfo").GetAwaiter().GetResult();

            // The refusal label repeats the bad input, and the stored number is unchanged.
            Assert.Contains("12ab", Control<Label>(page, "BadNumberTextLbl").Text);
            Assert.Equal("11223344", Read("Select PrivateMobilePhone From Students Where Studienr = 'student1'"));
        }

        [Fact]
        public void An_employee_s_first_note_is_saved()
        {
            site.Db.LoadSite();
            var page = Open(site.Db.LogIn("teacher1"));
            Control<TextBox>(page, "txtEmployeeNote").Text = "Back on Monday";
            // The note's click handler is private, so it is called by reflection with the page as
            // sender.
            typeof(StudentInfo).GetMethod("btnSaveEmployeeNote_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });

            Assert.Equal("Back on Monday", Read("Select UserInfo_Note1 From ActivitiesSMSPhoneNumbers Where UserName = 'teacher1'"));
        }

        [Fact]
        public void Mail_forwarding_chosen_is_asked_for_the_private_mail()
        {
            // UserinfoMailSetting = 1 in the site's settings offers mail forwarding on the page.
            var user = Student("UserinfoMailSetting = 1");
            var page = Open(user);
            Control<CheckBox>(page, "chkForwardEmail").Checked = true;
            page.SaveInfo("userinfo").GetAwaiter().GetResult();

            // The forwarding request is stored with the student's private mail, to be created and
            // not deleted.
            Assert.Equal("sam@home.test", Read("Select Email From MailForwardings Where UserName = 'student1' And CreateForwarding = 1 And DeleteForwarding = 0"));
            // Saving also marks the logged-in user as having a mail contact.
            Assert.True(user.UserinfoMailContactExists);
        }
    }
}
