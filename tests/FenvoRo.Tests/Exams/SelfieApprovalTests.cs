/*
 * Tests the selfie approval page, run in process on an SsoSite whose AppSelfieUNC points at a
 * unique share with pending, approved and rejected folders. The constructor puts a text file for
 * each of two students into pending. Open logs in a teacher who is in the selfie group unless
 * asked otherwise, gives the list view an empty-data template, and stores the page's
 * RadAjaxManager in the page's Items. The tests call the page's load or button handlers by name,
 * then check which folder each file ended up in, what the list shows, and the database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Sso;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The selfie approval page (/FenvoRo/SelfieImageApproval.aspx) driven in process on a site whose app selfies wait in the
    // share its settings row names (AppSelfieUNC: pending, approved, rejected): the approver lists the pending selfies, approves or rejects one, and
    // removes a student's approved picture; a user outside the selfie group is refused.
    [Collection("Global_asax")]
    public class SelfieApprovalTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();
        /// <summary>
        /// A unique folder for each test instance, removed with its contents by Dispose.
        /// </summary>
        private readonly string share = Path.Combine(Path.GetTempPath(), "fenvoro-selfies-" + Guid.NewGuid().ToString("N")) + "/";

        public SelfieApprovalTests()
        {
            foreach (var folder in new[] { "pending", "approved", "rejected" }) Directory.CreateDirectory(share + folder);
            site.Db.LoadSite("AppSelfieUNC = '" + share + "'");
            // Two students in different classes, plus a phone number row for the first student
            // with NeverReceiveSMS set.
            site.Db.Execute(@"INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID, Aktivitet) VALUES
 (1, 'anha01', 'SCHOOL', 'Anna Hansen', 'student', 1, '3a'), (2, 'bola02', 'SCHOOL', 'Bo Larsen', 'student', 1, '3b');
INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PhoneNumber, NeverReceiveSMS) VALUES ('anha01', '+4512345678', 1);");
            // The files hold short texts and use two extensions, .jpg and .jpeg, so a test can
            // check that a file moved unchanged and kept its extension.
            File.WriteAllText(share + "pending/anha01.jpg", "anna");
            File.WriteAllText(share + "pending/bola02.jpeg", "bo");
        }

        public void Dispose()
        {
            Directory.Delete(share, true);
            site.Dispose();
        }

        /// <summary>
        /// An empty-data template that creates a label named lblNoImages, given to the list view
        /// because the page is never parsed from markup.
        /// </summary>
        private sealed class Template : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl(" "));
                container.Controls.Add(new Label { ID = "lblNoImages" });
            }
        }

        /// <summary>
        /// The approver flag decides AppSelfieAccessGroup for the logged-in teacher.
        /// </summary>
        private SelfieImageApproval Open(string query = "", bool approver = true)
        {
            var context = site.Request("FenvoRo/SelfieImageApproval.aspx", query);
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = "teacher1", Domain = "SCHOOL", LanguageID = LanguageTypes.en, AppSelfieAccessGroup = approver });
            var page = SsoSite.Open<SelfieImageApproval>(context);
            ((RadListView)page.FindControl("GridListView")).EmptyDataTemplate = new Template();
            // The page's RadAjaxManager1 is stored in Items under the RadAjaxManager type as the
            // key.
            page.Items[typeof(RadAjaxManager)] = page.FindControl("RadAjaxManager1");
            return page;
        }

        /// <summary>
        /// The DataTable the page bound to its list view.
        /// </summary>
        private static DataTable Listed(SelfieImageApproval page) => (DataTable)((RadListView)page.FindControl("GridListView")).DataSource;

        /// <summary>
        /// Sets a text box's text as if the user had typed it before a click handler runs.
        /// </summary>
        private static void Set(Page page, string textBox, string text) => ((TextBox)page.FindControl(textBox)).Text = text;

        [Fact]
        public void The_approver_lists_the_pending_selfies_and_approves_one()
        {
            var page = Open();
            SsoSite.Call(page, "Page_Load");
            // Both pending selfies are listed; the names are sorted because the test does not
            // depend on the order of the list.
            Assert.Equal(new[] { "anha01", "bola02" }, Listed(page).Rows.Cast<DataRow>().Select(r => (string)r["Username"]).OrderBy(x => x));

            // An approval arrives as the query values aid and fileext on a fresh page's load.
            SsoSite.Call(Open("aid=anha01&fileext=.jpg"), "Page_Load");

            Assert.Equal("anna", File.ReadAllText(share + "approved/anha01.jpg"));
            Assert.False(File.Exists(share + "pending/anha01.jpg"));
            // The approval is recorded as one AppSelfieImages row that names the approver.
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                var row = new Microsoft.Data.SqlClient.SqlCommand("SELECT Username, ApprovedBy, Approved FROM AppSelfieImages", connection).ExecuteReader();
                Assert.True(row.Read());
                Assert.Equal("anha01", row["Username"]);
                Assert.Equal("teacher1", row["ApprovedBy"]);
                Assert.Equal(true, row["Approved"]);
            }
        }

        [Fact]
        public void A_rejected_selfie_moves_to_the_rejected_list_with_its_message()
        {
            var page = Open();
            Set(page, "txtRejectUsername", "anha01");
            Set(page, "txtRejectFileext", ".jpg");
            Set(page, "txtRejectMessage", "Please take a picture of your face only");
            // The reject button's handler takes the user name, extension and message from the text
            // boxes filled above.
            SsoSite.Call(page, "btnRejectImage_Click");

            Assert.Equal("anna", File.ReadAllText(share + "rejected/anha01.jpg"));
            var rejected = Open();
            // SelfieApprovalPictureOption set to 1 in the session makes the load list the rejected
            // selfies, and here it holds only this one.
            rejected.Session["SelfieApprovalPictureOption"] = 1;
            SsoSite.Call(rejected, "Page_Load");
            Assert.Equal("anha01", Listed(rejected).Rows.Cast<DataRow>().Single()["Username"]);
        }

        [Fact]
        public void The_approved_picture_of_a_student_is_removed()
        {
            File.WriteAllText(share + "approved/bola02.jpeg", "bo");
            var page = Open();
            Set(page, "txtUsername", "bola02");
            // Removing a student's approved picture moves the file back to pending, with its
            // extension unchanged.
            SsoSite.Call(page, "btnRemoveImageFromStudent_Click");

            Assert.False(File.Exists(share + "approved/bola02.jpeg"));
            Assert.True(File.Exists(share + "pending/bola02.jpeg"));
        }

        [Fact]
        public void A_user_outside_the_selfie_group_is_refused()
        {
            var page = Open(approver: false);
            SsoSite.Call(page, "Page_Load");

            // A user outside the selfie group gets an error code in the session's ErrorMessage
            // instead of the list.
            Assert.Equal("37", ((string[])page.Session["ErrorMessage"])[0]);
        }
    }
}
