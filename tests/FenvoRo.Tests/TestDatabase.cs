using System;
using System.Collections.Generic;
using ELDANOR.Common;
using System.IO;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Tests
{
    /// <summary>A fresh UMS database file on the SQL Server stand-in, made from the schemas only; tests add their own rows.</summary>
    public sealed class TestDatabase : IDisposable
    {
        public string File { get; } = Path.Combine(Path.GetTempPath(), "fenvoro-" + Guid.NewGuid().ToString("N") + ".db");

        public TestDatabase()
        {
            foreach (var schema in new[] { "eldanor-schema.sql", "schema.sql" })
            {
                Execute(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", schema)));
            }
        }

        public void Execute(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + File))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The web site as the site's start loads it from its settings row, with the columns given set (e.g. "ExamUNC = 'x'"); its users log in
        /// from their domain's directory. Behind the licence check: the site holds no licence error, and the test sets the licence flags it needs.
        /// </summary>
        public WebSettings LoadSite(string columns = null)
        {
            Execute(@"DELETE FROM UMSWebGeneralSettings;
INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, LanguageID, DefaultDomain, SchoolName, DisplayName, USMHomePageTitleDK,
    USMHomePageTitleUS, HeadLineDK, HeadLineUS, Address, SupportMail, PhoneNumber, LogoFileName, ShowLogoOnLogin, Auth_Forms, Auth_WIA, ShowRememberMe, UseLoginFrom)
VALUES (1, 'ums.school.test', 1, 'SCHOOL', 'school', 'The School', 'DK', 'US', 'DK', 'US', '', '', '', '/logo.png', 1, 1, 0, 0, 2);" + (columns == null ? "" : "UPDATE UMSWebGeneralSettings SET " + columns + ";"));
            Global_asax.WebSiteSettings = Global_asax.LoadWebSiteSettings().GetAwaiter().GetResult();
            Global_asax.WebSiteSettings[0].LicenseError = "";
            return Global_asax.WebSiteSettings[0];
        }

        /// <summary>The user (a Students row, made an employee when missing) logged in through the log-in page, a member of the groups given in his domain's directory.</summary>
        public ELDANOR.Data.Models.UserVariables LogIn(string userName, params string[] groups)
        {
            string ldif = "dn: cn=" + userName + "\nobjectClass: user\ncn: " + userName + "\nsn: User\nsAMAccountName: " + userName + "\ndistinguishedName: cn=" + userName + "\n";
            foreach (string group in groups)
                ldif += "\ndn: cn=" + group + "\nobjectClass: group\ncn: " + group + "\nsAMAccountName: " + group + "\nmember: cn=" + userName + "\n";
            if (groups.Length == 0)
                return LogIn((StandInDirectory)null, userName);
            using (var directory = new StandInDirectory(ldif))
                return LogIn(directory, userName);
        }

        /// <summary>The user logged in through the log-in page, his groups those of the directory given (none: no directory).</summary>
        public ELDANOR.Data.Models.UserVariables LogIn(StandInDirectory directory, string userName)
        {
            Global_asax.domainAccounts = directory == null ? new List<DomainAccount>()
                : new List<DomainAccount> { new DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
            Execute("IF NOT EXISTS (Select Studienr From Students Where Studienr = '" + userName + "') INSERT INTO Students (Studienr, Fullname, UserType) VALUES ('" + userName + "', '" + userName + "', 'employee');" +
                "UPDATE Students SET InitialPassword = 'Secret-2024'" + (directory == null ? "" : ", UserDomain = '" + directory.Domain + "'") + " WHERE Studienr = '" + userName + "';");
            return (ELDANOR.Data.Models.UserVariables)LoginPageTests.ClickLogin(userName, "Secret-2024").Session["UserVariables"];
        }

        public void Dispose()
        {
            System.IO.File.Delete(File);
        }
    }
}
