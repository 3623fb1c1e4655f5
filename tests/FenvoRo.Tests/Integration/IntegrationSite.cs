using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo.Tests.Integration
{
    /// <summary>
    /// A licensed site's state for the web services other systems call, made in process behind the licence check: a fresh
    /// database, one web site, the web service users of the modules, and a call to the site's address as the services get it.
    /// </summary>
    public sealed class IntegrationSite : IDisposable
    {
        public const string Host = "ums.school.test";
        public TestDatabase Db { get; } = new TestDatabase();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenvoro-integration-" + Guid.NewGuid().ToString("N"));

        public IntegrationSite(string licenseError = "")
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "eventlog"));
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            Global_asax.WebSiteSettings = new List<WebSettings>
            {
                new WebSettings { UMSWebGeneralSettings_ID = 1, HostHeaderName = Host, LanguageID = LanguageTypes.en, LicenseError = licenseError }
            };
            // Web service users: Safeticket 1, Reindex 2, NorvoRix 4, Bibliomatik 5, DataExport 6.
            foreach (int module in new[] { 1, 2, 4, 5, 6 })
                Db.Execute("INSERT INTO WebLogins (UserName, Password, ModuleType) VALUES ('system" + module + "', 'secret" + module + "', " + module + ");");
            Call();
        }

        /// <summary>A call of the site's address, as a web service is called.</summary>
        public void Call()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", folder);
            HttpContext.Current = new HttpContext(new HostRequest()) { ApplicationInstance = new HttpApplication() };
        }

        /// <summary>A row of the Students table (one per activity).</summary>
        public void AddUser(string userName, int userType, string cpr, string givenName, string lastName, string template, string activity = null,
            string extraColumns = "", string extraValues = "")
        {
            Db.Execute("INSERT INTO Students (Studienr, UserDomain, UserTypes_ID, CPR, Fornavne, Efternavn, Template, TemplateNumber, PrimaryTemplateNumber, Aktivitet, InitialPassword"
                + extraColumns + ") VALUES ('" + userName + "', 'SCHOOL', " + userType + ", '" + cpr + "', '" + givenName + "', '" + lastName + "', '" + template + "', 1, 1, "
                + (activity == null ? "NULL" : "'" + activity + "'") + ", 'pw-" + userName + "'" + extraValues + ");");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Db.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private sealed class HostRequest : SimpleWorkerRequest
        {
            public HostRequest() : base("/", Path.GetTempPath(), "FenvoRo/Reindex.asmx", "", new StringWriter()) { }

            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? Host : base.GetKnownRequestHeader(index);
        }
    }
}
