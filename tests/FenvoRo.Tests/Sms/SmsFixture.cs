using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;

namespace FenvoRo.Tests.Sms
{
    /// <summary>
    /// A licensed site's state for the SMS jobs, made in process behind the licence check: a fresh database, one web site with
    /// the SMS licences, the modem set to the gateway stand-in (stubs/SmsGateway) on a port of its own, an event log folder.
    /// </summary>
    public sealed class SmsSite : IDisposable
    {
        public TestDatabase Db { get; } = new TestDatabase();
        public SmsGateway.Gateway Gateway { get; }
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "fenvoro-sms-" + Guid.NewGuid().ToString("N"));

        public SmsSite(string callback = null)
        {
            Directory.CreateDirectory(Folder);
            int port = SiteFixture.FreePort();
            Gateway = new SmsGateway.Gateway(port, Path.Combine(Folder, "sent.txt"), callback);

            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Folder, "eventlog"));
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            Global_asax.WebSiteSettings = new List<WebSettings>
            {
                new WebSettings
                {
                    UMSWebGeneralSettings_ID = 1, HostHeaderName = "localhost", DisplayName = "The School", SchoolName = "school",
                    LanguageID = LanguageTypes.en, UseLoginFrom = LoginFrom.ActiveDirectory,
                    SMSLicense = true, SMSSubscriptionLicense = true
                }
            };
            Global_asax.SMSSettings = new SMSFunctions.SMSSettings { ModemURL = "http://127.0.0.1:" + port + "/send", SendTimeOut = 10 };
            Global_asax.domainAccounts = new List<DomainAccount>();
            Global_asax.mailAccounts = new List<MailAccount>();
        }

        /// <summary>The logged-in employee who sends.</summary>
        public UserVariables Teacher() => new UserVariables
        {
            UserName = "teacher1", Domain = "SCHOOL", FullName = "Tina Teacher", UserType = "employee", WebSiteID = 0,
            LanguageID = LanguageTypes.en, SMSSendAccess = true
        };

        /// <summary>A user in the Students table (one row per activity), with a mobile number or none.</summary>
        public void AddUser(string userName, string fullName, string mobile, string mail = "", string activity = "")
        {
            Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, UserType, MobilePhone, NeverReceiveSMS, PrivateMail, Aktivitet, Kort_Betegnelse, TemplateNumber, PrimaryTemplateNumber) VALUES ('"
                + userName + "', 'SCHOOL', '" + fullName + "', 'student', " + (mobile == null ? "NULL" : "'" + mobile + "'") + ", 0, '" + mail + "', '" + activity + "', '" + activity + " class', 1, 1);");
        }

        /// <summary>The number a user has registered for SMS.</summary>
        public void Register(string userName, string mobile)
        {
            Db.Execute("INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PhoneNumber, NeverReceiveSMS, Language) VALUES ('" + userName + "', '" + mobile + "', 0, 1);");
        }

        public void Dispose()
        {
            Gateway.Dispose();
            Db.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
