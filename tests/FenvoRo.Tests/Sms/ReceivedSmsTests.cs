using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using FenvoRo.Tests.AppApi;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // An SMS the modem receives, handed to the site's modem web service (IncomingSMS) as the gateway stand-in posts it: a
    // student's absence keyword registers his absence and is answered; the password reset keyword is answered with the link
    // to its confirmation page (/_/ResetPasswordPage.aspx?id=), where the student gets a new password by SMS, on a site with
    // the SMS server's change-password licence; an unknown keyword and an unknown number get their answers.
    [Collection("Global_asax")]
    public class ReceivedSmsTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public ReceivedSmsTests()
        {
            Global_asax.WebSiteSettings[0].UseLoginFrom = ELDANOR.Common.SSO.LoginFrom.Database;
            site.AddUser("sms-student1", "Sam Student", "+4520000001");
            site.Db.Execute("UPDATE Students SET SLI_ID = 31; INSERT INTO AbsenceSMSSettings (Keyword, AbsenceType, Employee) VALUES ('Syg', 0, 0), ('Rask', 1, 0);");
        }

        public void Dispose() => site.Dispose();

        private void Receive(string from, string message)
        {
            new PageDriver("FenvoRo/dalleFenModem/dalleFenModem.asmx"); // the request the modem makes, on the site's host
            new dalleFenModemNew().IncomingSMS("<SMS><from>" + from + "</from><message>" + HttpUtility.UrlEncode(message) + "</message><received>"
                + DateTime.Now.ToString("s") + "</received></SMS>");
        }

        private string Answer(string to) => site.Gateway.Sent.Last(x => x.To == to).Message;

        [Fact]
        public void A_students_absence_keyword_registers_his_absence_and_is_answered()
        {
            Receive("+4520000001", "syg fever");

            Assert.Equal("Absence registered", Answer("+4520000001"));
            Assert.Equal(1, site.Db.Count("SELECT COUNT(*) FROM Absence_FutureStudentAbsence WHERE SLI_ID = 31 AND Reason = 'fever'"));
        }

        [Fact]
        public void The_password_keyword_is_answered_with_the_link_where_the_student_gets_a_new_password()
        {
            Global_asax.WebSiteSettings[0].SMSServerChangePasswordLicense = true;

            Receive("+4520000001", "Password");

            Match link = Regex.Match(Answer("+4520000001"), @"^Open this link to get a new password for sms-student1:\r?\nhttps://localhost/_/ResetPasswordPage\.aspx\?id=(\S+)$");
            Assert.True(link.Success, Answer("+4520000001"));
            var driver = new PageDriver("_/ResetPasswordPage.aspx", "id=" + link.Groups[1].Value);
            driver.Session["LanguageID"] = LanguageTypes.en;
            var page = driver.Make<ResetPasswordPage>();
            driver.Run(() => PageDriver.Call(page, "btnSubmitRequest_Click", page, EventArgs.Empty));

            Assert.Equal("An SMS has been sent to your phone number with the new password.", ((Label)page.FindControl("lblStatus")).Text);
            Assert.StartsWith("Username: sms-student1", Answer("+4520000001"));
        }

        [Fact]
        public void Without_the_licence_the_password_keyword_is_unknown_and_so_is_a_number_nobody_has()
        {
            Receive("+4520000001", "Password");
            Receive("+4529999999", "Syg");

            Assert.Equal("Unknown SMS keyword.\r\nAvailable keywords:\r\nSyg\r\nRask", Answer("+4520000001"));
            Assert.Equal("Your phonenumber has not been registered.", Answer("+4529999999"));
            Assert.Equal(0, site.Db.Count("SELECT COUNT(*) FROM Absence_FutureStudentAbsence"));
        }
    }
}
