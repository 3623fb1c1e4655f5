/*
 * Exercises the account pages of the MVC guardian site end to end. Most tests seed users through
 * the GuardianSite base, give each action call a controller of its own, and check the redirect,
 * the TempData text, the cookie or the database row the call leaves behind. Messages sent by SMS
 * or mail are read back from the gateway object, its record file or the mail folder. The PIN found
 * there is then fed into a new login to show that it works. Several tests also query PAP_Users
 * directly to check that no readable password is left in the Password column after a login,
 * sign-up, reset or edit.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using GuardianMVC.Controllers;
using GuardianMVC.Models;
using Xunit;

namespace GuardianMVC.Tests
{
    // Log-in, sign-up and password reset by PIN, own profile and the error page (AccountController, ErrorController).
    public class AccountTests : GuardianSite
    {
        /// <summary>
        /// Reads the target action of a route redirect. It throws InvalidCastException for any
        /// other kind of result, which is why the local return-URL case below casts to
        /// RedirectResult instead.
        /// </summary>
        private static string Action(ActionResult result) => (string)((RedirectToRouteResult)result).RouteValues["action"];

        /// <summary>
        /// The typed password carries a trailing space that the stored one lacks, and the test
        /// still expects a sign-in, a redirect to Home/Index and a forms-authentication cookie on
        /// the current response.
        /// </summary>
        [Fact]
        public void Log_in_with_the_salted_password_signs_in_and_goes_to_the_student_list()
        {
            AddUser("anna", password: "Hemmelig-1");
            // Passing null builds the controller with no signed-in user, as a request to the login
            // page would have.
            var account = Controller<AccountController>(null);

            var result = (RedirectToRouteResult)account.Login(new User { Username = "anna", Password = "Hemmelig-1 " }, null);

            Assert.Equal("Index", result.RouteValues["action"]);
            Assert.Equal("Home", result.RouteValues["controller"]);
            // The cookie is looked up by the configured forms cookie name, so the check holds
            // whatever name the settings give it.
            Assert.NotNull(HttpContext.Current.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName]);
        }

        [Fact]
        public void Log_in_takes_the_plain_pin_when_one_is_stored_and_refuses_a_wrong_password_or_a_local_return_url_only()
        {
            // One stored PIN serves four calls: a wrong PIN, an empty password, a local return URL
            // and a return URL naming another host. Each call gets its own controller so that
            // TempData does not carry over between them.
            AddUser("12345678", pin: "482913");

            var wrong = Controller<AccountController>(null);
            Assert.Equal("Login", Action(wrong.LoginAction(new User { Username = "12345678", Password = "000000" }, null)));
            Assert.Equal("Indtastet oplysninger kunne ikke findes i systemet, prøv igen.", wrong.TempData["WrongLogin"]);

            var empty = Controller<AccountController>(null);
            // An empty password is answered with its own message, separate from the
            // wrong-credentials message above.
            Assert.Equal("Login", Action(empty.LoginAction(new User { Username = "12345678", Password = "" }, null)));
            Assert.Equal("Indtast brugernavn og password, prøv igen.", empty.TempData["WrongLogin"]);

            var local = Controller<AccountController>(null);
            // A local return URL makes the login answer with a RedirectResult to that path instead
            // of a route redirect.
            Assert.Equal("/Reports/Index", ((RedirectResult)local.LoginAction(new User { Username = "12345678", Password = "482913" }, "/Reports/Index")).Url);

            var away = Controller<AccountController>(null);
            // A URL that starts with two slashes names another host, so it is not followed. The
            // login falls back to the Index action, as if no return URL had been given.
            Assert.Equal("Index", Action(away.LoginAction(new User { Username = "12345678", Password = "482913" }, "//elsewhere.test/")));
        }

        [Fact]
        public async Task Sign_up_with_a_known_phone_sends_a_pin_by_sms_that_logs_in()
        {
            AddUser("bo", mobile: "87654321");
            // The gateway is kept for the whole block so that the SMS sent during Create can be
            // read from its Sent list.
            using (var gateway = Gateway())
            {
                var account = Controller<AccountController>(null);

                // Sign-up looks the number up among stored mobile numbers, not user names, and
                // sends the user back to the Login action.
                Assert.Equal("Login", Action(await account.Create(new User { Username = "87654321" })));

                Assert.Equal("Din pinkode er blevet sendt!", account.TempData["CreateSuccess"]);
                var sms = gateway.Sent.Single();
                Assert.Equal("87654321", sms.To);
                // The PIN is taken as the last space-separated word of the SMS text.
                var pin = sms.Message.Split(' ').Last();
                // Zero rows with a non-null Password shows that the new PIN is not kept readable
                // in that column.
                Assert.Equal(0, Scalar<int>("SELECT COUNT(*) FROM PAP_Users WHERE UserName = 'bo' AND Password IS NOT NULL"));
                // The PIN is used with the account's user name, not with the phone number it was
                // sent to.
                Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "bo", Password = pin }, null)));
            }
        }

        [Fact]
        public async Task A_user_who_logs_in_with_a_stored_pin_or_gets_a_new_pin_keeps_no_readable_password()
        {
            AddUser("frida", pin: "246810", mobile: "44556677");

            // The first login with the stored PIN empties the Password column. A second login with
            // the same PIN then shows that the value kept in its place still accepts it.
            Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "frida", Password = "246810" }, null)));
            Assert.Equal(0, Scalar<int>("SELECT COUNT(*) FROM PAP_Users WHERE UserName = 'frida' AND Password IS NOT NULL"));
            Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "frida", Password = "246810" }, null)));

            using (var gateway = Gateway())
            {
                // Reset by mobile number is checked the same way: one SMS, no readable password,
                // and a PIN that logs in.
                await Controller<AccountController>(null).ResetPassword(new User { Username = "44556677" });

                var pin = gateway.Sent.Single().Message.Split(' ').Last();
                Assert.Equal(0, Scalar<int>("SELECT COUNT(*) FROM PAP_Users WHERE UserName = 'frida' AND Password IS NOT NULL"));
                Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "frida", Password = pin }, null)));
            }
        }

        [Fact]
        public async Task Sign_up_with_an_unknown_phone_or_mail_tells_so_and_sends_nothing()
        {
            // No user is seeded, so both inputs miss. The digits-only input and the mail-shaped
            // input each get their own error text, and nothing is sent.
            var phone = Controller<AccountController>(null);
            await phone.Create(new User { Username = "11112222" });
            Assert.Equal("Telefonnummeret blev ikke fundet i systemet. Prøv igen.", phone.TempData["CreateError"]);

            var mail = Controller<AccountController>(null);
            await mail.Create(new User { Username = "nobody@school.test" });
            Assert.Equal("E-mailadressen blev ikke fundet i systemet. Prøv igen.", mail.TempData["CreateError"]);
        }

        [Fact]
        public async Task Password_reset_by_mail_replaces_the_password_with_a_new_pin_in_the_mail()
        {
            AddUser("carl@school.test", password: "Gammel-1", email: "carl@school.test");
            // Counting the mail folder first lets the test show that the reset wrote exactly one
            // new file.
            var before = Directory.GetFiles(GuardianSite.MailFolder).Length;
            var account = Controller<AccountController>(null);

            await account.ResetPassword(new User { Username = "carl@school.test" });

            Assert.Equal("Dit password er blevet nulstillet, din nye pinkode er blevet sendt!", account.TempData["ResetSuccess"]);
            // The newest file by last write time is taken to be the reset mail.
            var mail = Directory.GetFiles(GuardianSite.MailFolder).OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.Equal(before + 1, Directory.GetFiles(GuardianSite.MailFolder).Length);
            // Trim strips the line ending after the PIN, which is the last word of the mail file.
            var pin = File.ReadAllText(mail).Split(' ').Last().Trim();
            Assert.Contains("carl@school.test", File.ReadAllText(mail));
            Assert.Contains(pin, File.ReadAllText(mail));
            Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "carl@school.test", Password = pin }, null)));
            // After the reset the old password is refused, so the PIN replaced it rather than
            // being added beside it.
            Assert.Equal("Login", Action(Controller<AccountController>(null).LoginAction(new User { Username = "carl@school.test", Password = "Gammel-1" }, null)));

            // An unknown address during a reset gets the reset error in TempData.
            var unknown = Controller<AccountController>(null);
            await unknown.ResetPassword(new User { Username = "nobody@school.test" });
            Assert.Equal("Email eller telefonnummer blev ikke fundet i systemet. Prøv igen.", unknown.TempData["ResetError"]);
        }

        [Fact]
        public async Task Password_reset_by_phone_sends_the_new_pin_to_the_sms_gateway()
        {
            AddUser("emil", password: "Gammel-1", mobile: "55667788");
            // The gateway is only kept alive here; the check reads the record file it writes
            // instead of its Sent list.
            using (Gateway())
            {
                var account = Controller<AccountController>(null);

                await account.ResetPassword(new User { Username = "55667788" });

                Assert.Equal("Dit password er blevet nulstillet, din nye pinkode er blevet sendt!", account.TempData["ResetSuccess"]);
                // The newest SMS is the last line of the record file, and its last word is the
                // PIN.
                var pin = File.ReadAllLines(SmsRecord).Last().Split(' ').Last();
                // Each record line ends with a tab, the number, another tab and the message, so
                // the whole tail of the line is matched.
                Assert.EndsWith("\t55667788\tDin pinkode til Skolen er: " + pin, File.ReadAllLines(SmsRecord).Last());
                Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "emil", Password = pin }, null)));
            }
        }

        [Fact]
        public void Profile_shows_the_user_and_its_edit_stores_the_name_and_a_new_password()
        {
            AddUser("dina", pin: "123456");

            // Passing a user name builds the controller for that signed-in user, and the profile
            // view's model is that same user.
            var shown = (User)((ViewResult)Controller<AccountController>("dina").ViewProfile()).Model;
            Assert.Equal("dina", shown.Username);

            // The edit form carries no user name, so the signed-in user's row is the one changed.
            // The padded given name is stored trimmed.
            Controller<AccountController>("dina").Edit(new User { GivenName = " Dina ", SurName = "Holm", Password = "Ny-kode-9" });

            Assert.Equal("Dina", Scalar<string>("SELECT GivenName FROM PAP_Users WHERE UserName = 'dina'"));
            Assert.Equal("Holm", Scalar<string>("SELECT SurName FROM PAP_Users WHERE UserName = 'dina'"));
            // The old PIN stops working once the profile edit sets a new password.
            Assert.Equal("Login", Action(Controller<AccountController>(null).LoginAction(new User { Username = "dina", Password = "123456" }, null)));
            Assert.Equal("Index", Action(Controller<AccountController>(null).LoginAction(new User { Username = "dina", Password = "Ny-kode-9" }, null)));
        }

        [Fact]
        public void Error_page_shows_the_message_it_is_given()
        {
            var error = Controller<ErrorController>(null);

            Assert.IsType<ViewResult>(error.Index("Siden findes ikke"));

            // The message handed to the error page is kept in TempData for its view.
            Assert.Equal("Siden findes ikke", error.TempData["ErrorMessage"]);
        }

        /// <summary>
        /// The gateway writes one line per SMS to this file under the temp folder, and the phone
        /// reset test reads it back.
        /// </summary>
        private static readonly string SmsRecord = Path.Combine(Path.GetTempPath(), "GuardianMVC.Tests", "sms-sent.txt");

        /// <summary>The SMS gateway stand-in (stubs/SmsGateway) at the address of the tests' setting SMSGateway.</summary>
        private static SmsGateway.Gateway Gateway() => new SmsGateway.Gateway(18417, SmsRecord);
    }
}
