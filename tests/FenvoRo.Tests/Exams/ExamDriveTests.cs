/*
 * Tests the student exam drive and the exam upload pop-up in process on an SsoSite whose settings
 * row points ExamUNC at a fresh temporary folder. The constructor seeds a domain account, two
 * students on different activities, an exam running all day today and a second one at 23:59, and
 * the first exam's participants. One student is added by name and the other comes in through his
 * activity. Request puts a logged-in user into the session before each page opens, and OpenDrive
 * runs Page_Load so the tests can read the file explorer's paths or the notification shown.
 * Dispose deletes the folder tree before disposing the site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Sso;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // What participants and editors open of an exam, driven in process on a site whose settings hold the exam licence and whose
    // settings row names an exam folder and the domain account it is reached with (ExamUNC, ExamDomainAccounts_ID): the student
    // exam drive (/UMS_Web/byodBox.aspx) shows a participant's own folder while the
    // exam runs, and the exam pop-up's upload page (/popups/ExamUpload.aspx) lists the exam's files for its editor.
    [Collection("Global_asax")]
    public class ExamDriveTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();
        /// <summary>
        /// A unique folder for each test instance, ending in "/", so the paths built below join
        /// straight onto it.
        /// </summary>
        private readonly string examFolder = Path.Combine(Path.GetTempPath(), "fenvoro-exams-" + Guid.NewGuid().ToString("N")) + "/";

        public ExamDriveTests()
        {
            Directory.CreateDirectory(examFolder);
            // The placeholders are replaced with literals. @Today becomes midnight of today, exam
            // 1 runs from 00:00 to 23:58, and exam 2 starts and ends at 23:59. anha01 sits exam 1
            // by name, while bola02 sits exam 2 by name and exam 1 through his activity "3b
            // Physics".
            site.Db.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password, DomainAccounts_ID) VALUES ('SCHOOL', 'examadmin', 'Exam-Pass-1', 1);
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID, Aktivitet) VALUES
 (1, 'anha01', 'SCHOOL', 'Anna Hansen', 'student', 1, '3a Mathematics'), (2, 'bola02', 'SCHOOL', 'Bo Larsen', 'student', 1, '3b Physics');
INSERT INTO Exams_Monitored (EventName, ExamDate, StartTime, EndTime, ExtendEndTime) VALUES
 ('Mathematics A', @Today, @Begun, @Ends, 0), ('Physics B', @Today, @Later, @Later, 0);
INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName) VALUES (1, 'anha01'), (2, 'bola02');
INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity) VALUES (1, '3b Physics');"
                .Replace("@Today", "'" + DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00'")
                .Replace("@Begun", "'00:00'").Replace("@Ends", "'23:58'").Replace("@Later", "'23:59'"));
            // ExamDomainAccounts_ID 1 names the SCHOOL account inserted above. The licence flag is
            // set on the settings object that LoadSite returns.
            site.Db.LoadSite("ExamUNC = '" + examFolder + "', ExamDomainAccounts_ID = 1").ExamLicense = true;
        }

        public void Dispose()
        {
            Directory.Delete(examFolder, true);
            site.Dispose();
        }

        private HttpContext Request(string page, string userName, string userType)
        {
            var context = site.Request(page);
            // Keeping the user in the session makes the page see a signed-in user of the given
            // type.
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = userName, UserType = userType, LanguageID = LanguageTypes.en });
            return context;
        }

        // the participant's folder as the drive names it: ExamUNC + "Participants\<exam>\<user>"
        private string ParticipantFolder(int exam, string userName) => examFolder + "Participants\\" + exam + "\\" + userName;

        private byodBox OpenDrive(string userName)
        {
            var drive = SsoSite.Open<byodBox>(Request("UMS_Web/byodBox.aspx", userName, "student"));
            SsoSite.Call(drive, "Page_Load");
            return drive;
        }

        [Fact]
        public void A_participant_added_by_hand_and_one_on_an_added_activity_each_see_their_own_folder_while_the_exam_runs()
        {
            // The participant folders are created before the drives open.
            Directory.CreateDirectory(ParticipantFolder(1, "anha01"));
            Directory.CreateDirectory(ParticipantFolder(1, "bola02"));

            var anna = (RadFileExplorer)OpenDrive("anha01").FindControl("radManager");
            var bo = (RadFileExplorer)OpenDrive("bola02").FindControl("radManager");

            // Each explorer is limited to its own participant's folder, for exam 1 and that user
            // name, for both viewing and uploading.
            Assert.Equal(new[] { ParticipantFolder(1, "anha01") }, anna.Configuration.ViewPaths);
            Assert.Equal(new[] { ParticipantFolder(1, "bola02") }, bo.Configuration.UploadPaths);
            Assert.True(anna.Visible);
        }

        [Fact]
        public void Before_the_exam_begins_the_drive_stays_closed()
        {
            // Bo also sits Physics B, which begins at 23:59; a student on no exam gets the same answer
            site.Db.Execute("DELETE FROM Exams_Monitored_ManualActivities;");
            // With the activity rows gone, bola02 is on exam 2 only, which has not begun yet.
            var drive = OpenDrive("bola02");

            Assert.False(drive.FindControl("radManager").Visible);
            // The title is the page's own Danish text, compared as it stands.
            Assert.Equal("Prøven er endnu ikke startet!", ((RadNotification)drive.FindControl("radNotify")).Title);
        }

        [Fact]
        public void The_editor_sees_the_exam_s_uploaded_files_and_a_student_is_refused()
        {
            // The files go in the exam's own folder, ExamUNC followed by the exam ID 1. Session
            // "ID" tells the pop-up which exam to list.
            Directory.CreateDirectory(examFolder + "1\\");
            File.WriteAllText(examFolder + "1\\/assignment.pdf", "pdf");
            File.WriteAllText(examFolder + "1\\/formulas-and-tables.pdf", "pdf");
            var context = Request("popups/ExamUpload.aspx", "teacher1", "employee");
            context.Session["ID"] = 1;
            var upload = SsoSite.Open<ExamUpload>(context);
            SsoSite.Call(upload, "Page_Load");

            var files = ((RadListView)upload.FindControl("rlvUploadedFiles")).DataSource as System.Data.DataTable;
            Assert.Equal(new[] { "assignment.pdf", "formulas-and-tables.pdf" }, files.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["FullFileName"]).OrderBy(x => x));
            // FileName holds a shortened display name beside FullFileName, checked here through
            // its largest value.
            Assert.Equal("formulas-and", files.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["FileName"]).Max());

            var student = Request("popups/ExamUpload.aspx", "anha01", "student");
            SsoSite.Call(SsoSite.Open<ExamUpload>(student), "Page_Load");
            // A student opening the pop-up is refused. The page leaves an error message array in
            // the session, whose first item is the code "23".
            Assert.Equal("23", ((string[])student.Session["ErrorMessage"])[0]);
        }
    }
}
