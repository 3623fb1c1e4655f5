/*
 * Runs the site's start (Global_asax.LoadWebSiteSettings) and its log-in lookup
 * (GetRealLoginInformation) against a fresh database holding one settings row for ums.school.test.
 * The start tests check the licence outcome when the row has no key and when its key's signature
 * does not verify. The log-in tests set the site list directly, add one user with an initial
 * password and make a log-in page request current, then check the returned user or the exception
 * code.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using Xunit;

namespace FenvoRo.Tests
{
    // The site's start (settings and licence load) and the log-in rule, driven in process.
    // Both touch Global_asax's static state, so they run one at a time.
    [Collection("Global_asax")]
    public class StartTests : System.IDisposable
    {
        /// <summary>
        /// A new database per test, its file deleted in Dispose.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        public StartTests()
        {
            // Points user management at this test's database, which both the start and the log-in
            // read.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            // LicenseKeys_ID is NULL: the site has no licence key, the case the first test checks.
            db.Execute(@"
INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, LanguageID, DefaultDomain, SchoolName, DisplayName, USMHomePageTitleDK,
    USMHomePageTitleUS, HeadLineDK, HeadLineUS, Address, SupportMail, PhoneNumber, LogoFileName, ShowLogoOnLogin, Auth_Forms, Auth_WIA,
    ShowRememberMe, UseLoginFrom, LicenseKeys_ID)
VALUES (1, 'ums.school.test', 1, 'SCHOOL', 'school', 'The School', 'DK', 'US', 'DK', 'US', '', '', '', '/logo.png', 1, 1, 0, 0, 1, NULL);");
        }

        public void Dispose() => db.Dispose();

        [Fact]
        public async Task Settings_load_without_a_licence_key_sets_the_licence_error_and_no_module_licence()
        {
            List<WebSettings> sites = await Global_asax.LoadWebSiteSettings();

            var site = Assert.Single(sites);
            Assert.Equal("ums.school.test", site.HostHeaderName);
            Assert.Equal(LoginFrom.Database, site.UseLoginFrom);
            Assert.Equal("License not found in database", site.LicenseError);
            Assert.False(site.AbsenceLicense);
            Assert.False(site.GradesLicense);
            Assert.False(site.AppBasicLicense);
        }

        [Fact]
        public async Task Settings_load_with_a_key_whose_signature_fails_sets_the_licence_error_and_no_module_licence()
        {
            // A key text granting every module, with a signature that is not the maker's.
            string text = "The School\r\n1\r\n\r\n0¤\r\n1¤\r\n2¤\r\n5¤\r\n7¤";
            db.Execute("INSERT INTO LicenseKeys (LicenseKey, CustomerID, CompanyName, License, LicenseText, Version) VALUES ('K1', 1, 'The School', '"
                + System.Convert.ToBase64String(new byte[512]) + "', '" + text + "', 2);");
            // Links the site's settings row to the key row just inserted, the only one in
            // LicenseKeys.
            db.Execute("UPDATE UMSWebGeneralSettings SET LicenseKeys_ID = 1");

            var site = Assert.Single(await Global_asax.LoadWebSiteSettings());

            Assert.Equal("Failed to verify license key", site.LicenseError);
            Assert.False(site.AbsenceLicense);
            Assert.False(site.GradesLicense);
            Assert.False(site.AppBasicLicense);
        }

        private async Task<ELDANOR.Data.Models.UserVariables> LogIn(string input, string password)
        {
            // The site as a licensed site holds it: its settings loaded, no licence error.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = "ums.school.test", LanguageID = LanguageTypes.en } };
            // The initial password is what the log-in is checked against: "Teacher-2024" passes,
            // the same with a lower-case t is refused.
            db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES (7, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee', 'Teacher-2024');");
            // The log-in reads the current request, so a request of the log-in page on the site's
            // host is made current first.
            HttpContext.Current = new HttpContext(new LoginRequest());
            return await Global_asax.GetRealLoginInformation(UMSPrograms.Login, input, password, true, LoginFrom.Login, LoginProvider.AD);
        }

        // A request of the log-in page, sent to the site's host name.
        private class LoginRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            public LoginRequest() : base("/", Path.GetTempPath(), "Login/Default.aspx", "", new StringWriter()) { }

            /// <summary>
            /// Only the Host header is overridden, to the HostHeaderName of the one settings entry.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? "ums.school.test" : base.GetKnownRequestHeader(index);
        }

        [Fact]
        public async Task Log_in_with_the_right_password_gives_the_user()
        {
            // Domain-qualified input is split into domain and user name, as the asserts on Domain
            // and UserName show.
            var user = await LogIn("SCHOOL\\teacher1", "Teacher-2024");

            Assert.Equal("teacher1", user.UserName);
            Assert.Equal("SCHOOL", user.Domain);
            Assert.Equal("employee", user.UserType);
            Assert.Equal(7, user.SLI_ID);
            Assert.Equal(0, user.WebSiteID);
            Assert.Equal(LanguageTypes.en, user.LanguageID);
        }

        [Fact]
        public async Task Log_in_with_a_wrong_password_is_refused()
        {
            // The password differs from the stored one only in the case of its first letter, and
            // the log-in fails.
            var ex = await Assert.ThrowsAsync<UMSException>(() => LogIn("teacher1", "teacher-2024"));
            Assert.Equal(UMSExceptionCode.UserLoginFailed, ex.ExceptionCode);
        }

        [Fact]
        public async Task Log_in_of_an_unknown_user_is_refused()
        {
            // No Students row has that name, so the code is UserNotFound rather than
            // UserLoginFailed.
            var ex = await Assert.ThrowsAsync<UMSException>(() => LogIn("nobody@school", "Teacher-2024"));
            Assert.Equal(UMSExceptionCode.UserNotFound, ex.ExceptionCode);
        }
    }
}
