/*
 * Tests for the MitID log-in that returns from the Scrive hub to Scrive.aspx. The constructor
 * stores the hub's token in the site's Scrive settings, points ScriveService at a local hub, and
 * links the person tina's CPR to teacher1. Begin starts a transaction as the log-in page does and
 * lets the person log in or cancel at the hub, returning the query the hub sends back. Back loads
 * the return page with that query, optionally with a typed CPR. The tests then check the session
 * user, the redirect and the status label.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Scrive;
using Xunit;

namespace FenvoRo.Tests.Sso
{
    // The MitID log-in through the Scrive eID hub (/ELDANOR_web/Scrive.aspx, where the hub sends the user back), driven in
    // process behind the log-in page's licence check: the transaction is begun as the log-in page begins it (ScriveService,
    // pointed at the hub stand-in), the person logs in at the hub, and the page ends as its code says.
    [Collection("Global_asax")]
    public class ScriveLoginTests : IDisposable
    {
        /// <summary>
        /// The same token is given to the hub and stored in the site's Scrive settings, so the
        /// service's calls are accepted.
        /// </summary>
        private const string Token = "hub-token";
        /// <summary>
        /// A new MitID each run, stored in upper case where a test links it.
        /// </summary>
        private static readonly Guid TinaMitId = Guid.NewGuid();
        private readonly SsoSite site = new SsoSite();
        /// <summary>
        /// The hub listens on a free local port, so it does not clash with the site's own port.
        /// </summary>
        private readonly ScriveHub.Hub hub = new ScriveHub.Hub(SiteFixture.FreePort(), Token);

        public ScriveLoginTests()
        {
            // the site's Scrive settings with the hub's access token, loaded as the site's start loads them
            site.Settings.UMSWebGeneralSettings_ID = 1;
            // Scrive settings row 3 is linked from general settings row 1, which the site's
            // settings name above.
            site.Db.Execute("INSERT INTO ScriveSettings (ID, AccessToken) VALUES (3, '" + Token + "'); INSERT INTO UMSWebGeneralSettings (ID, ScriveSettings_ID) VALUES (1, 3);");
            Global_asax.LoadScriveSettings(Global_asax.WebSiteSettings);
            // The service's hub address is static and is reset in Dispose, so later tests do not
            // use this hub.
            ScriveService.HubAddress = hub.Address;
            hub.AddPerson("tina", TinaMitId, "0101801234");
            // Person 7, the active employee teacher1, with the same CPR the hub holds for tina.
            site.Db.Execute("INSERT INTO SLI (ID, SLI_ID_Employee, SLI_Employee_Active, CPR) VALUES (7, 'teacher1', 1, '0101801234');");
        }

        public void Dispose()
        {
            ScriveService.HubAddress = null;
            hub.Dispose();
            site.Dispose();
        }

        /// <summary>A MitID log-in begun from the log-in page; the person logs in at the hub (or cancels): the page's query.</summary>
        private string Begin(string person, bool cancel = false)
        {
            // A request to the log-in page comes first, so the transaction is begun within that
            // page's request.
            site.Request("Login/Default.aspx");
            var transaction = new ScriveService(0, Token).StartMitIDTransaction(UMSPrograms.Login, LanguageCodes.da, false).GetAwaiter().GetResult();
            // The hub answers with the return address; only its query, without the '?', is passed
            // to Back.
            return new Uri(hub.LogIn(transaction.Id, person, cancel)).Query.TrimStart('?');
        }

        private ScrivePage Back(string query, string cpr = null)
        {
            // The CPR is typed before Page_Load, so the page sees it as a posted value.
            var page = SsoSite.Open<ScrivePage>(site.Request("ELDANOR_web/Scrive.aspx", query));
            if (cpr != null) ((TextBox)page.FindControl("txtCPR")).Text = cpr;
            SsoSite.Call(page, "Page_Load");
            return page;
        }

        private static string Status(ScrivePage page) => ((Label)page.FindControl("lblStatus")).Text;

        [Fact]
        public void A_person_whose_MitID_is_linked_is_logged_in()
        {
            // Linking MitID to person 7 lets the page log in teacher1 without asking for a CPR.
            site.Db.Execute("INSERT INTO SLI_MitID (SLI_ID, MitID) VALUES (7, '" + TinaMitId.ToString().ToUpperInvariant() + "');");

            var page = Back(Begin("tina"));

            Assert.Equal("teacher1", ((UserVariables)page.Session["UserVariables"]).UserName);
            // The redirect is compared without regard to case or slash direction.
            Assert.EndsWith("login\\default.aspx", page.Response.RedirectLocation.ToLowerInvariant().Replace("/", "\\"));
            Assert.NotNull(page.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName]);
        }

        [Fact]
        public void A_parent_whose_MitID_is_linked_is_logged_in_as_the_parent()
        {
            var paulMitId = Guid.NewGuid();
            hub.AddPerson("paul", paulMitId, "0202701234");
            // A parent user and person 8 with the parent column set, linked to paul's MitID.
            site.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, UserType) VALUES ('parent1', 'SCHOOL', 'Paul Parent', 'parent');"
                + "INSERT INTO SLI (ID, SLI_ID_Parent, CPR) VALUES (8, 'parent1', '0202701234');"
                + "INSERT INTO SLI_MitID (SLI_ID, MitID) VALUES (8, '" + paulMitId.ToString().ToUpperInvariant() + "');");

            var page = Back(Begin("paul"));

            Assert.Equal("parent1", ((UserVariables)page.Session["UserVariables"])?.UserName);
            Assert.EndsWith("login\\default.aspx", page.Response.RedirectLocation.ToLowerInvariant().Replace("/", "\\"));
        }

        [Fact]
        public void An_unlinked_MitID_is_linked_by_the_person_s_own_CPR_and_logged_in()
        {
            // The same query is used for all three page loads below, so each load reads back the
            // same finished transaction.
            string query = Begin("tina");
            var page = Back(query);
            Assert.True(((HtmlGenericControl)page.FindControl("CPRGroup")).Visible);
            Assert.Null(page.Session["UserVariables"]);

            // A well-formed CPR different from tina's gives the validation message, not a log-in.
            var wrong = Back(query, "020290-1234");
            SsoSite.Call(wrong, "btnSubmitCPR_Click");
            Assert.Equal("CPR validation failed", Status(wrong));

            // Tina's CPR with a hyphen after the date part; it matches and logs teacher1 in.
            var right = Back(query, "010180-1234");
            SsoSite.Call(right, "btnSubmitCPR_Click");
            Assert.Equal("teacher1", ((UserVariables)right.Session["UserVariables"]).UserName);
        }

        [Fact]
        public void A_CPR_that_is_no_date_is_refused()
        {
            // Expected to give "Invalid CPR number" rather than the validation message a different
            // but well-formed CPR gets.
            var page = Back(Begin("tina"), "321380-1234");
            SsoSite.Call(page, "btnSubmitCPR_Click");

            Assert.Equal("Invalid CPR number", Status(page));
        }

        [Fact]
        public void A_log_in_cancelled_at_MitID_goes_back_and_an_unknown_transaction_is_not_found()
        {
            // A log-in cancelled at the hub shows "Failed" and sends the user to the site's root.
            var cancelled = Back(Begin("tina", cancel: true));
            Assert.Equal("Failed", Status(cancelled));
            Assert.Equal("/", cancelled.Response.RedirectLocation);

            // A transaction id the hub never issued gives the page's not-found message, and no one
            // is logged in.
            var unknown = Back("transaction_id=" + Guid.NewGuid());
            Assert.Equal(unknown.GetMessage(ELDANORExceptionCode.Transaction_RequestNotFound), Status(unknown));
            Assert.Null(unknown.Session["UserVariables"]);
        }
    }
}
