using System;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // The password kiosk (/COP/kiosk.aspx), opened by the kiosk's account logged in through the log-in page, a member of the site's
    // kiosk group (UMSWebGeneralSettings.KioskModeGroup): a civil registration number that is too short, or that no user has, resets nothing.
    [Collection("Global_asax")]
    public class KioskTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        private readonly UserVariables kioskAccount;

        public KioskTests()
        {
            pages.Db.LoadSite("KioskModeGroup = 'Kiosks'");
            kioskAccount = pages.Db.LogIn("kiosk", "Kiosks");
        }

        public void Dispose() => pages.Dispose();

        private string Reset(string cpr)
        {
            var page = pages.Open(() => new kiosk(), kioskAccount, "COP/kiosk.aspx",
                p =>
                {
                    AccountPages.Field<TextBox>(p, "SearchCPRTextBox").Text = cpr;
                    // the page's form with the number's box, as the markup puts them
                    var form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
                    p.Controls.Add(form);
                    form.Controls.Add(AccountPages.Field<TextBox>(p, "SearchCPRTextBox"));
                    typeof(System.Web.UI.HtmlControls.HtmlForm).GetMethod("OnInit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
                    p.ClientIDMode = System.Web.UI.ClientIDMode.AutoID; // the site configuration's mode, which the page reads in a request
                    // the script manager registers itself with its page as the markup's does when the page starts
                    var scriptManager = AccountPages.Field<System.Web.UI.ScriptManager>(p, "ScriptManager1");
                    form.Controls.Add(scriptManager);
                    typeof(System.Web.UI.ScriptManager).GetMethod("OnInit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(scriptManager, new object[] { EventArgs.Empty });
                });
            AccountPages.Run(page, "ChangePasswordButton_Click");
            return AccountPages.Field<Label>(page, "ChangeConfirmTextLbl").Text;
        }

        [Fact]
        public void A_number_too_short_or_of_no_user_is_not_found()
        {
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser) VALUES (1, 'Students', 'school.test');" +
                             "INSERT INTO Students (Studienr, CPR, PrimaryTemplateNumber, TemplateNumber) VALUES ('anna1', '0101001234', 1, 1);");
            Assert.Equal("unable_to_find_the_ssn_number_entered", Reset("010100"));
            Assert.Equal("unable_to_find_the_ssn_number_entered", Reset("010100-9999"));
            Assert.Equal("anna1", pages.Scalar("Select Studienr From Students Where CPR = '0101001234' And InitialPassword Is Null"));
        }
    }
}
