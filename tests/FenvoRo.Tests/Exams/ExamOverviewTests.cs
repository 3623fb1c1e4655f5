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
    // monitored exam and opens the pop-up, the pop-up saves its name, date, time and room, and the overview lists it.
    [Collection("Global_asax")]
    public class ExamOverviewTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();
        private readonly string examDay = DateTime.Today.AddDays(7).ToString("dd-MM-yyyy");

        public ExamOverviewTests()
        {
            site.Settings.ExamLicense = true;
            site.Settings.ExamEditorGroups = new List<ExamEditorGroup> { new ExamEditorGroup { ID = 1, GroupName = "ExamEditors", Description = "Main school" } };
            site.Db.Execute("INSERT INTO ExamEditor_Groups (Description, GroupName) VALUES ('Main school', 'ExamEditors'); INSERT INTO Exams_Settings (MinutesBeforeStart, MailGroup) VALUES (15, '');");
        }

        public void Dispose() => site.Dispose();

        private HttpContext Request(string page)
        {
            var context = site.Request(page);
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
            int id = (int)HttpContext.Current.Session["ID"];

            var context = Request("popups/Exam.aspx");
            context.Session["ID"] = id;
            context.Session["FromAdminSystem"] = false;
            var popup = SsoSite.Open<ExamPopup>(context);
            ((TextBox)popup.FindControl("ExamNameTxtBox")).Text = name;
            ((TextBox)popup.FindControl("ExamDate")).Text = examDay;
            ((TextBox)popup.FindControl("ExamStarttime")).Text = start;
            ((TextBox)popup.FindControl("ExamEndtime")).Text = end;
            ((TextBox)popup.FindControl("ExamRoomTxt")).Text = "Hall 1";
            ((DropDownList)popup.FindControl("ddlAccessGroup")).Items.Add(new ListItem("Main school", "1") { Selected = true });
            SsoSite.Call(popup, "CreateButton_Click");
            return ((Label)popup.FindControl("ConfirmHeaderText")).Text;
        }

        private object Scalar(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Two_exams_made_and_saved_are_listed_for_their_editor_with_date_and_time()
        {
            Assert.Equal("Eksamen oprettet", Create("Mathematics A", "09:00", "12:00"));
            Assert.Equal("Eksamen oprettet", Create("English B", "13:00", "15:30"));

            var overview = Overview();
            SsoSite.Call(overview, "btnApplyFilter_Click");

            Assert.Equal("2", ((Label)overview.FindControl("AdminExamCountLbl")).Text);
            var panes = ((AjaxControlToolkit.Accordion)overview.FindControl("AdminExamPaneHolder")).Panes;
            var headers = panes.Cast<AjaxControlToolkit.AccordionPane>().Select(p => ((System.Web.UI.HtmlControls.HtmlGenericControl)p.HeaderContainer.Controls[0]).InnerHtml).ToList();
            Assert.Contains("Mathematics A", headers[1]);
            Assert.Contains("09:00", headers[1]);
            Assert.Contains("English B", headers[0]);
            Assert.Contains("15:30", headers[0]);
            Assert.Equal("Hall 1", Scalar("SELECT RoomDescription FROM Exams_Monitored WHERE EventName = 'English B'"));
        }

        [Fact]
        public void An_exam_without_a_name_or_ending_before_it_starts_is_not_saved()
        {
            Assert.Equal("Manglende navn på eksamen", Create(" ", "09:00", "12:00"));
            Assert.Equal("Start tidspunkt er størrer end slut tidspunkt", Create("Mathematics A", "12:00", "09:00"));

            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Exams_Monitored WHERE EventName IS NOT NULL")));
        }
    }
}
