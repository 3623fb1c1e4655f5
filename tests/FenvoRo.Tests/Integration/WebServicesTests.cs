/*
 * Calls the SOAP services' methods directly against a test site and database, and checks both the
 * users they answer with and how they refuse. Each test fills settings rows and users through
 * IntegrationSite. It calls a service with credentials encrypted by that service's hash;
 * DataExport takes plain text instead. A successful call comes first, and every further call in
 * the test is preceded by site.Call(). Refusals are checked against the error codes Global_asax
 * exposes, and the licence case lives in a separate class that builds its own site.
 */
using System;
using System.Linq;
using ELDANOR;
using ELDANOR.Data.Utilities;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Integration
{
    // The SOAP services other systems call: each lets a system in by its module's web service user (the credentials
    // encrypted with the service's hash where the service says so) and answers with the users of the system's settings.
    [Collection("Global_asax")]
    public class WebServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own site. The Global_asax
        /// collection makes xUnit run these tests one after another with the other tests in that
        /// collection.
        /// </summary>
        private readonly IntegrationSite site = new IntegrationSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Encrypts a credential with a service's hash, the way the encrypting services expect
        /// their callers to send it.
        /// </summary>
        private static string Enc(string text, string hash) => PasswordCrypto.Encrypt(text, hash);

        [Fact]
        public void Reindex_lists_the_students_of_the_customer_and_refuses_a_wrong_password()
        {
            // Customer 42 is the one asked for below. The ConfigurationTable row ties the 'pupils'
            // template to this Reindex row, which is how s1 and s2 come to be listed.
            const string hash = "REINDEX_HASH_PLACEHOLDER";
            site.Db.Execute("INSERT INTO Reindex (CustomerID, EmailType, TAG, ReindexMailDomain) VALUES (42, '2', 'lib', '@school.test');"
                + "INSERT INTO ConfigurationTable (Number, Template, Reindex_ID) VALUES (1, 'pupils', 1);");
            // AddUser takes the user name, a number that is 1 for pupils and guests and 0 for
            // staff in these tests, a ten-digit number, the names, the template and the group. It
            // then takes a column list and matching SQL values, each starting with a comma.
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a", ", PrivateMail, Aktiviteter_StartDato", ", 'anna@home.test', '01-08-2025'");
            site.AddUser("s2", 1, "0202022222", "Bo", "Dahl", "pupils", "1b", ", PrivateMail", ", 'bo@home.test'");

            var result = new Reindex().RetrieveStudentsNewest(Enc("system2", hash), Enc("secret2", hash), 42);

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "s1", "s2" }, result.Students.Select(x => x.UserName));
            Assert.Equal("anna@home.test", result.Students[0].Email);
            Assert.Equal("1a", result.Students[0].HomeGroup);
            // The text '01-08-2025' is read day first, as the asserted DateTime shows.
            Assert.Equal(new DateTime(2025, 8, 1), result.Students[0].Activities.Single().StartDate);

            // Each further service call in a test comes after site.Call(); the first call of a
            // test is made without it.
            site.Call();
            var refused = new Reindex().RetrieveStudentsNewest(Enc("system2", hash), Enc("wrong", hash), 42);
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            // A refusal gives an empty list, not null.
            Assert.Empty(refused.Students);
        }

        [Fact]
        public void Safeticket_answers_the_data_of_the_user_who_logs_in_and_refuses_a_wrong_user_password()
        {
            const string hash = "SAFETICKET_HASH_PLACEHOLDER";
            site.Db.Execute("INSERT INTO Safeticket (EmailType) VALUES (0); INSERT INTO ConfigurationTable (Number, Template, Safeticket_ID) VALUES (1, 'pupils', 1);");
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a", ", City", ", 'Aarhus'");
            site.AddUser("s2", 1, "0202022222", "Bo", "Dahl", "pupils", "1b", ", City", ", 'Odense'");

            // Each user logs in with "pw-" plus the user name. The answer must carry that user's
            // own city.
            foreach (var (user, city) in new[] { ("s1", "Aarhus"), ("s2", "Odense") })
            {
                site.Call();
                string xml = new Safeticket().CheckUserAndPassword(Enc("system1", hash), Enc("secret1", hash), Enc(user, hash), Enc("pw-" + user, hash));
                Assert.Contains("<By>" + city + "</By>", xml);
                // No mail column was filled for these users, yet the answer carries the user name
                // with "@SCHOOL".
                Assert.Contains("<Email>" + user + "@SCHOOL</Email>", xml);
            }

            site.Call();
            string refused = new Safeticket().CheckUserAndPassword(Enc("system1", hash), Enc("secret1", hash), Enc("s1", hash), Enc("guess", hash));
            // The refusal opens with its error element, the lines split by CRLF, and it carries
            // none of the user's data.
            Assert.StartsWith("<CheckUserAndPasswordResult>\r\n<ErrorCode>" + Global_asax.UserLoginErrorCode + "</ErrorCode>", refused);
            Assert.DoesNotContain("Aarhus", refused);
        }

        [Fact]
        public void Reindex_checks_a_users_log_in_for_the_calling_system()
        {
            const string hash = "REINDEX_HASH_PLACEHOLDER";
            // No Reindex settings row exists in this test, yet checking a log-in still succeeds
            // for a known user.
            site.AddUser("t1", 0, "0303033333", "Carl", "Eg", "staff");

            Assert.Contains("<ErrorCode>0</ErrorCode>", new Reindex().CheckUserAndPassword(Enc("system2", hash), Enc("secret2", hash), Enc("t1", hash), Enc("pw-t1", hash)));
            // An unknown user gets the user login code, not the web service code, because the
            // system itself got in.
            Assert.Contains("<ErrorCode>" + Global_asax.UserLoginErrorCode + "</ErrorCode>",
                new Reindex().CheckUserAndPassword(Enc("system2", hash), Enc("secret2", hash), Enc("nobody", hash), Enc("pw-t1", hash)));
        }

        [Fact]
        public void NorvoRix_lists_the_employees_with_their_departments_and_refuses_a_wrong_user()
        {
            const string hash = "HASH_KEY_PLACEHOLDER";
            // t1 fills a department name and a start date. s1 is a pupil and must not appear among
            // the employees.
            site.AddUser("t1", 0, "0303033333", "Carl", "Eg", "staff", null, ", ActivityDisplayName, AfdelingsNavn, Aktiviteter_StartDato", ", 'SCI', 'Science', '01-01-2020'");
            site.AddUser("t2", 0, "0404044444", "Dina", "Fog", "staff", null, ", AfdelingsNavn, WorkPhoneNumber", ", 'Languages', '70000000'");
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a");

            var result = new NorvoRix().Fagsystem_RetrieveEmployees(Enc("system4", hash), Enc("secret4", hash), new NorvoRix.UserRequest { AllUsers = true });

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "t1", "t2" }, result.Employees.Select(x => x.UserName));
            Assert.Equal("Science", result.Employees[0].Departments.Single().DepartmentName);
            Assert.Equal(new DateTime(2020, 1, 1), result.Employees[0].Departments.Single().EmployementStartDate);

            site.Call();
            var refused = new NorvoRix().Fagsystem_RetrieveEmployees(Enc("intruder", hash), Enc("secret4", hash), new NorvoRix.UserRequest { AllUsers = true });
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            Assert.Empty(refused.Employees);
        }

        [Fact]
        public void NorvoRix_leaves_out_an_employee_whose_employment_has_ended_when_asked_for_active_users_only()
        {
            const string hash = "HASH_KEY_PLACEHOLDER";
            // t1's employment ends far in the future and t2's has already ended. With
            // ActiveUsersOnly set, only t1 is left.
            site.AddUser("t1", 0, "0303033333", "Carl", "Eg", "staff", null, ", Aktiviteter_SlutDato", ", '31-12-2999'");
            site.AddUser("t2", 0, "0404044444", "Dina", "Fog", "staff", null, ", Aktiviteter_SlutDato", ", '31-12-2020'");

            var result = new NorvoRix().Fagsystem_RetrieveEmployees(Enc("system4", hash), Enc("secret4", hash), new NorvoRix.UserRequest { AllUsers = true, ActiveUsersOnly = true });

            Assert.Equal(new[] { "t1" }, result.Employees.Select(x => x.UserName));
        }

        [Fact]
        public void DataExport_exports_the_employees_with_an_initial_password_they_can_log_in_with()
        {
            site.AddUser("t1", 0, "0303033333", "Carl", "Eg", "staff", null, ", WorkMail", ", 'carl@school.test'");
            site.AddUser("t2", 0, "0404044444", "Dina", "Fog", "staff");
            // t2 loses the initial password AddUser gave, so the export has to make one.
            site.Db.Execute("UPDATE Students SET InitialPassword = NULL WHERE Studienr = 't2';");

            // DataExport takes its credentials in plain text and returns a task, which the test
            // waits on synchronously.
            var result = new DataExport().EmployeePersonalInfo("system6", "secret6", new DataExport.UserRequest { AllUsers = true, ShowInitialPassword = true }).GetAwaiter().GetResult();

            Assert.Equal(0, result.ErrCode);
            Assert.Equal(new[] { "t1", "t2" }, result.Employees.Select(x => x.UserName));
            Assert.Equal("carl@school.test", result.Employees[0].WorkMailAddresses.Single().WorkMailField);
            Assert.Equal("pw-t1", result.Employees[0].InitialPassword);
            // t2's new password has ten characters. It must also be written back to Students,
            // which is read here through a separate connection to the site's database file.
            Assert.Equal(10, result.Employees[1].InitialPassword.Length);
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                Assert.Equal(result.Employees[1].InitialPassword, new SqlCommand("SELECT InitialPassword FROM Students WHERE Studienr = 't2'", connection).ExecuteScalar());
            }

            site.Call();
            var refused = new DataExport().EmployeePersonalInfo("system6", "wrong", new DataExport.UserRequest { AllUsers = true }).GetAwaiter().GetResult();
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            Assert.Empty(refused.Employees);
        }

        [Fact]
        public void DataExport_checks_a_users_password_by_binding_to_his_domain_as_him()
        {
            // The directory holds one entry, t1 with password Pass-t1. CheckLogin binds to
            // directory.Domain.
            using (var directory = new StandInDirectory("dn: cn=t1\nobjectClass: user\ncn: t1\nsn: Eg\nsAMAccountName: t1\ndistinguishedName: cn=t1\nuserPassword: Pass-t1\n"))
            {
                Assert.Equal(0, new DataExport().CheckLogin("system6", "secret6", "t1", "Pass-t1", directory.Domain).ErrCode);

                site.Call();
                var refused = new DataExport().CheckLogin("system6", "secret6", "t1", "Not-Pass-t1", directory.Domain);
                Assert.NotEqual(0, refused.ErrCode);
                // A wrong password gives a nonzero code together with the directory's message.
                Assert.Equal("Invalid Credentials", refused.ErrorMessage);

                // no password: refused as a wrong one, not let through as an anonymous bind
                site.Call();
                var empty = new DataExport().CheckLogin("system6", "secret6", "t1", "", directory.Domain);
                Assert.Equal((refused.ErrCode, "Invalid Credentials"), (empty.ErrCode, empty.ErrorMessage));
            }
        }

        [Fact]
        public void DataExport_lists_the_users_of_the_activity_asked_for_with_its_course()
        {
            // s1 and s2 share activity 1a and course K1. s3 is in 1b and must be left out, since
            // only 1a is asked for.
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a", ", Course_ID, Skolefag, Skolefag_Kort_Betegnelse", ", 'K1', 'Dansk', 'DA'");
            site.AddUser("s2", 1, "0202022222", "Bo", "Dahl", "pupils", "1a", ", Course_ID, Skolefag, Skolefag_Kort_Betegnelse", ", 'K1', 'Dansk', 'DA'");
            site.AddUser("s3", 1, "0303033333", "Cia", "Eg", "pupils", "1b");

            var result = new DataExport().UsersOnActivities("system6", "secret6", new DataExport.ActivityRequest { AllDepartments = true, AllActivities = false, Activities = new[] { "1a" } }, DataExport.UserRecordType.All);

            Assert.Equal((0, ""), (result.ErrCode, result.ErrorMessage));
            var activity = Assert.Single(result.Activities);
            Assert.Equal(new[] { "s1", "s2" }, activity.Participants.Select(x => x.UserName));
            Assert.Equal(("Dansk", "DA"), (activity.Courses.Single().CourseField, activity.Courses.Single().Course_ShortDescription));
        }

        [Fact]
        public void Bibliomatik_lists_the_users_of_the_tags_asked_for_and_refuses_a_wrong_password()
        {
            const string hash = "YOUR_DECRYPTION_KEY";
            // 'lib' covers the pupils and staff templates and 'other' covers guests. Asking for
            // 'lib' therefore returns s1 as a student and t1 as an employee, and leaves out g1
            // although g1 is also in 1a.
            site.Db.Execute("INSERT INTO BibliomatikSettings (TAG, EmailType, MailDomain) VALUES ('lib', '0', '@school.test'), ('other', '0', '@other.test');"
                + "INSERT INTO ConfigurationTable (Number, Template, BibliomatikSettings_ID) VALUES (1, 'pupils', 1), (2, 'staff', 1), (3, 'guests', 2);");
            site.AddUser("s1", 1, "0101011111", "Anna", "Berg", "pupils", "1a", ", Birthday", ", '010105'");
            site.AddUser("t1", 0, "0303033333", "Carl", "Eg", "staff", null, ", Birthday", ", '030385'");
            site.AddUser("g1", 1, "0505055555", "Gert", "Hald", "guests", "1a");

            var result = new Bibliomatik().RetrieveUsers(Enc("system5", hash), Enc("secret5", hash), new[] { "lib" });

            Assert.Equal((0, ""), (result.ErrCode, result.ErrorMessage));
            Assert.Equal("s1", result.Students.Single().UserName);
            Assert.Equal("t1", result.Employees.Single().UserName);
            Assert.Equal("s1@school.test", result.Students[0].Email);
            // With these values, '05' becomes 2005 and '85' becomes 1985.
            Assert.Equal(("01-01-2005", "03-03-1985"), (result.Students[0].BirthDay, result.Employees[0].BirthDay));  // the century from the two digits of the year

            site.Call();
            // secret4 belongs to system4, so system5 is refused.
            var refused = new Bibliomatik().RetrieveUsers(Enc("system5", hash), Enc("secret4", hash), new[] { "lib" });
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, refused.ErrCode);
            Assert.Empty(refused.Students);
        }

        [Fact]
        public void A_web_service_user_is_let_in_only_for_its_own_module_and_only_with_the_services_hash()
        {
            const string hash = "HASH_KEY_PLACEHOLDER";
            // Reindex's user (module 2) calling NorvoRix (module 4), and NorvoRix's user encrypted with another hash.
            Assert.Equal(Global_asax.WebServiceLoginErrorCode,
                new NorvoRix().Fagsystem_RetrieveEmployees(Enc("system2", hash), Enc("secret2", hash), new NorvoRix.UserRequest { AllUsers = true }).ErrCode);
            site.Call();
            Assert.Equal(Global_asax.WebServiceLoginErrorCode,
                new NorvoRix().Fagsystem_RetrieveEmployees(Enc("system4", "another"), Enc("secret4", "another"), new NorvoRix.UserRequest { AllUsers = true }).ErrCode);
        }

        [Fact]
        public void The_sites_own_web_service_user_is_let_in_for_every_module()
        {
            // The site's anonymous web service user gets in for module 6 with code 0 and id 0. Any
            // connection handed back is closed.
            Global_asax.CheckUserAndPassword(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, null, null, 6,
                out string message, out int errCode, out SqlConnection connection, out int id);
            connection?.Close();
            Assert.Equal((0, 0), (errCode, id));
            // With a wrong password, no connection is handed out.
            Global_asax.CheckUserAndPassword(Global_asax.WebServiceAnonymousUserName, "guess", null, null, 6, out message, out errCode, out connection, out id);
            Assert.Equal(Global_asax.WebServiceLoginErrorCode, errCode);
            Assert.Null(connection);
        }
    }

    // Without a valid licence the site refuses every call of the services, whatever the credentials.
    [Collection("Global_asax")]
    public class WebServicesLicenceTests
    {
        [Fact]
        public void A_site_without_a_valid_licence_refuses_the_call_with_its_licence_error()
        {
            // The site is built with this text as its licence error, and it comes back as the
            // error message of the service call.
            using (var site = new IntegrationSite("No valid licence"))
            {
                var result = new DataExport().EmployeePersonalInfo("system6", "secret6", new DataExport.UserRequest { AllUsers = true }).GetAwaiter().GetResult();
                Assert.Equal((Global_asax.WebServiceSiteErrorCode, "No valid licence"), (result.ErrCode, result.ErrorMessage));
                // CheckADLogin throws instead of returning a code. "h" is the hash Enc uses, so
                // the credentials are encrypted as the call is given them and the error comes from
                // the licence.
                var ex = Assert.Throws<UMSException>(() => Global_asax.CheckADLogin("h", Enc("system2"), Enc("secret2"), Enc("x"), Enc("y"), 2));
                Assert.Contains("No valid licence", ex.Message);
            }
        }

        private static string Enc(string text) => PasswordCrypto.Encrypt(text, "h");
    }
}
