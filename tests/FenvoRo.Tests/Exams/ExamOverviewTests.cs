/*
 * Drives the exam overview (Exam) and its pop-up (ExamPopup) in process on an SsoSite with the
 * exam licence and one editor group, ExamEditors. teacher1 belongs to that group through the
 * ADGroups in his session. Create follows a user's path: the overview's create button makes an
 * exam row and leaves its ID in the session. Popup then opens the pop-up for that ID and runs its
 * first load, after which the fields are filled and CreateButton_Click saves them. Overview sets
 * the labels and first dropdown items that the markup would, and Scalar reads the database
 * directly to check what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Exam;
using FenvoRo.Tests.Sso;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The exam overview (/Exam/default.aspx, class Exam) and its create/modify pop-up (/popups/Exam.aspx, class ExamPopup)
    // driven in process for an exam editor of a site whose settings hold the exam licence: the overview makes a new
    // monitored exam and opens the pop-up, which offers on its first load what the user's access groups may choose, the pop-up
    // saves its name, date, time and room, and the overview lists it.
    [Collection("Global_asax")]
    public class ExamOverviewTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();
        /// <summary>
        /// A day a week ahead, in the day-month-year form typed into the pop-up's date box.
        /// </summary>
        private readonly string examDay = DateTime.Today.AddDays(7).ToString("dd-MM-yyyy");

        public ExamOverviewTests()
        {
            site.Settings.ExamLicense = true;
            // The settings' group has ID 1, the first row of ExamEditor_Groups inserted just
            // below.
            site.Settings.ExamEditorGroups = new List<ExamEditorGroup> { new ExamEditorGroup { ID = 1, GroupName = "ExamEditors", Description = "Main school" } };
            site.Db.Execute("INSERT INTO ExamEditor_Groups (Description, GroupName) VALUES ('Main school', 'ExamEditors'); INSERT INTO Exams_Settings (MinutesBeforeStart, MailGroup) VALUES (15, '');");
        }

        public void Dispose() => site.Dispose();

        private HttpContext Request(string page)
        {
            var context = site.Request(page);
            // ADGroups holding "ExamEditors" makes teacher1 an editor of the "Main school" group.
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = "teacher1", UserType = "employee", LanguageID = LanguageTypes.en, ADGroups = new[] { "ExamEditors" } });
            return context;
        }

        private Exam Overview()
        {
            var overview = SsoSite.Open<Exam>(Request("Exam/default.aspx"));
            // as the markup starts them
            ((Label)overview.FindControl("AdminExamCountLbl")).Text = "0";
            ((Label)overview.FindControl("NonAdminExamCountLbl")).Text = "0";
            ((DropDownList)overview.FindControl("ddlYear")).Items.Add("Intet valgt");
            ((DropDownList)overview.FindControl("ddlSchoolName")).Items.Add("Intet valgt");
            return overview;
        }

        /// <summary>A new exam made with the overview's create button and saved in the pop-up it opens; the pop-up's message.</summary>
        private string Create(string name, string start, string end)
        {
            var overview = Overview();
            SsoSite.Call(overview, "CreateManualButton_Click");
            // The create handler leaves the new exam's ID in the current session, and the pop-up
            // is opened for it.
            int id = (int)HttpContext.Current.Session["ID"];

            var popup = Popup(id);
            ((TextBox)popup.FindControl("ExamNameTxtBox")).Text = name;
            ((TextBox)popup.FindControl("ExamDate")).Text = examDay;
            ((TextBox)popup.FindControl("ExamStarttime")).Text = start;
            ((TextBox)popup.FindControl("ExamEndtime")).Text = end;
            ((TextBox)popup.FindControl("ExamRoomTxt")).Text = "Hall 1";
            SsoSite.Call(popup, "CreateButton_Click");
            return ((Label)popup.FindControl("ConfirmHeaderText")).Text;
        }

        /// <summary>The pop-up the overview opens for the exam, on its first load.</summary>
        private ExamPopup Popup(int id)
        {
            var context = Request("popups/Exam.aspx");
            context.Session["ID"] = id;
            var popup = SsoSite.Open<ExamPopup>(context);
            // the page's form registers itself with the page as the markup's does when the page starts
            var form = popup.FindControl("form1");
            // OnInit is not public, so it is found and invoked by reflection.
            typeof(System.Web.UI.HtmlControls.HtmlForm).GetMethod("OnInit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
            SsoSite.Call(popup, "Page_Load");
            return popup;
        }

        private object Scalar(string sql)
        {
            // Each call opens its own connection, which the using block closes.
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Two_exams_made_and_saved_are_listed_for_their_editor_with_date_and_time()
        {
            // Each Create makes a separate exam through the whole overview-to-pop-up path.
            Assert.Equal("Eksamen oprettet", Create("Mathematics A", "09:00", "12:00"));
            Assert.Equal("Eksamen oprettet", Create("English B", "13:00", "15:30"));

            var overview = Overview();
            // Applying the filter with the first items ("Intet valgt") fills the exam lists.
            SsoSite.Call(overview, "btnApplyFilter_Click");

            Assert.Equal("2", ((Label)overview.FindControl("AdminExamCountLbl")).Text);
            var panes = ((AjaxControlToolkit.Accordion)overview.FindControl("AdminExamPaneHolder")).Panes;
            // The first control of each pane header holds the exam's text. As the asserts show,
            // the 13:00 exam heads the list and the 09:00 exam follows it.
            var headers = panes.Cast<AjaxControlToolkit.AccordionPane>().Select(p => ((System.Web.UI.HtmlControls.HtmlGenericControl)p.HeaderContainer.Controls[0]).InnerHtml).ToList();
            Assert.Contains("Mathematics A", headers[1]);
            Assert.Contains("09:00", headers[1]);
            Assert.Contains("English B", headers[0]);
            Assert.Contains("15:30", headers[0]);
            Assert.Equal("Hall 1", Scalar("SELECT RoomDescription FROM Exams_Monitored WHERE EventName = 'English B'"));
        }

        [Fact]
        public void The_popup_offers_the_drives_internet_blocks_and_printers_of_the_users_access_groups()
        {
            // Each list has a row for ExamEditors, and the drives and printers also have one for
            // OtherSchool. The test expects only the ExamEditors rows to be offered.
            site.Db.Execute(@"
INSERT INTO Exams_HomeDrives (Description, AccessADGroup) VALUES ('Exam drive', 'ExamEditors'), ('Other drive', 'OtherSchool');
INSERT INTO Exams_SharedFolders (Description, AccessADGroup) VALUES ('Shared texts', 'ExamEditors');
INSERT INTO Exams_InternetAccessGroups (Description, AccessADGroup) VALUES ('No internet', 'ExamEditors');
INSERT INTO Exams_Printers_Settings (Description, AccessADGroup) VALUES ('Exam printer', 'ExamEditors'), ('Other printer', 'OtherSchool');");
            SsoSite.Call(Overview(), "CreateManualButton_Click");

            var popup = Popup((int)HttpContext.Current.Session["ID"]);

            // Returns the item texts of a dropdown; "-" is the empty choice each resource list
            // begins with.
            string[] Offered(string list) => ((DropDownList)popup.FindControl(list)).Items.Cast<ListItem>().Select(i => i.Text).ToArray();
            Assert.Equal(new[] { "-", "Exam drive" }, Offered("HomeDriveDropdown"));
            Assert.Equal(new[] { "-", "Shared texts" }, Offered("DriveDropdown"));
            Assert.Equal(new[] { "-", "No internet" }, Offered("BlockInternetDropdown"));
            Assert.Equal(new[] { "-", "Exam printer" }, Offered("ddlPrinter"));
            // The access group list shows the group's description, not its directory name.
            Assert.Equal(new[] { "Main school" }, Offered("ddlAccessGroup"));
        }

        [Fact]
        public void An_exam_without_a_name_or_ending_before_it_starts_is_not_saved()
        {
            // A name of one space counts as missing, and a start after the end is refused. Each
            // message is the pop-up's Danish text.
            Assert.Equal("Manglende navn på eksamen", Create(" ", "09:00", "12:00"));
            Assert.Equal("Start tidspunkt er størrer end slut tidspunkt", Create("Mathematics A", "12:00", "09:00"));

            // Create's first step already makes an exam row, so only rows with a name are counted;
            // neither refused attempt stored one.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Exams_Monitored WHERE EventName IS NOT NULL")));
        }
    }
}
