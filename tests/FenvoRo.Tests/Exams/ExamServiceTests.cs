/*
 * Calls the Exams web service class directly, after one request to its .asmx address on a seeded
 * SsoSite. The database holds three students and one exam running all day today.
 * Exams_Monitored_Settings ties a rules letter, a shared folder, a printer set and an editor group
 * to that exam, and the general settings give the participants' drive. anha01 sits the exam by
 * name, and bola02 and cami03 share the added activity "3b Physics", from which cami03 is
 * excluded. The tests check IsExamActiv for each student and for a day with no exam, and that
 * ChangeLanguage gives the rules again in Danish.
 */
using System;
using ELDANOR.Common;
using FenvoRo.Tests.Sso;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The exam service (/FenvoRo/Exams.asmx) that a participant's exam program asks at log-on: whether the user sits a monitored
    // exam now and, if so, its printers, shared folder, the participants' drive and its rules letter.
    [Collection("Global_asax")]
    public class ExamServiceTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();

        public ExamServiceTests()
        {
            // @Today becomes midnight of today. With times from 00:00 to 23:59:59, the exam runs
            // throughout the day the tests run.
            site.Db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID, Aktivitet) VALUES
 (1, 'anha01', 'SCHOOL', 'Anna Hansen', 'student', 1, '3a Mathematics'), (2, 'bola02', 'SCHOOL', 'Bo Larsen', 'student', 1, '3b Physics'),
 (3, 'cami03', 'SCHOOL', 'Carl Mikkelsen', 'student', 1, '3b Physics');
INSERT INTO Exams_Settings (MinutesBeforeStart) VALUES (15);
INSERT INTO Exams_Monitored (EventName, ExamDate, StartTime, EndTime, ExtendEndTime) VALUES ('Mathematics A', @Today, '00:00', '23:59:59', 0);
INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName) VALUES (1, 'anha01');
INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity) VALUES (1, '3b Physics');
INSERT INTO Exams_ManualActivities_ExcludedParticipants (Exams_Monitored_ManualActivities_ID, UserName) VALUES (1, 'cami03');
INSERT INTO Exams_Printers_Settings (RemoveNetworkPrinters) VALUES ('True');
INSERT INTO Exams_Printers (Exams_Printers_Settings_ID, PrinterSharePath, SetAsDefault) VALUES (1, '\\print\exam1', 1), (1, '\\print\exam2', 0);
INSERT INTO Exams_SharedFolders (DriveLetter, UNC) VALUES ('S:', '\\files\exam\mathematics');
INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, ExamDriveLetter, ExamUNC) VALUES (1, 'ums.school.test', 'X:', '\\files\participants');
INSERT INTO ExamEditor_Groups (Description, GroupName, UMSWebGeneralSettings_ID) VALUES ('Mathematics', 'exam-math', 1);
INSERT INTO ActivitiesWebMergeLists (Description, HTML) VALUES ('Exam rules', '<p>[Fullname]: no phones, no notes.</p>');
INSERT INTO Exams_Monitored_Settings (Exams_Monitored_ID, ActivitiesWebMergeListsID, Exams_SharedFolders_ID, Exams_Printers_Settings_ID, ExamEditor_Groups_ID) VALUES (1, 1, 1, 1, 1);"
                .Replace("@Today", "'" + DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00'"));
            // Leaves a request for the service's address in place before the tests construct Exams
            // themselves.
            site.Request("FenvoRo/Exams.asmx");
        }

        public void Dispose() => site.Dispose();

        [Fact]
        public void A_participant_gets_the_running_exam_with_its_printers_folders_and_rules()
        {
            // The user is given here as DOMAIN\name, and below as name@domain or a bare name; each
            // form finds the same student.
            var exam = new FenvoRo.Exams().IsExamActiv(@"SCHOOL\anha01");

            Assert.Equal(1, exam.ExamMonitored_ID);
            Assert.Equal("True", exam.printerSettings.RemoveNetworkPrinters);
            Assert.Equal(new[] { @"\\print\exam1", @"\\print\exam2" }, exam.printerSettings.printers.ConvertAll(p => p.PrinterSharePath));
            Assert.True(exam.printerSettings.printers[0].SetAsDefault);
            // The stored folder paths come back with a trailing backslash added.
            Assert.Equal(@"\\files\exam\mathematics\", exam.SharedFolderSetting.Path);
            Assert.Equal("S:", exam.SharedFolderSetting.Letter);
            Assert.Equal(@"\\files\participants\", exam.ExamParticipantsDrive.Path);
            // The [Fullname] merge field in the letter is replaced by the student's full name.
            Assert.Equal("<p>Anna Hansen: no phones, no notes.</p>", exam.ExamRule.Rule);
            Assert.Contains("Rules for this exam", exam.ExamRule.RuleHeader);
        }

        [Fact]
        public void A_student_on_an_added_activity_sits_the_exam_unless_he_is_excluded()
        {
            Assert.Equal(1, new FenvoRo.Exams().IsExamActiv("bola02@school.test").ExamMonitored_ID);
            // cami03 is on the added activity but excluded from it, so his answer has ID 0,
            // meaning no exam.
            Assert.Equal(0, new FenvoRo.Exams().IsExamActiv("cami03").ExamMonitored_ID);
        }

        [Fact]
        public void No_exam_running_today_answers_no_exam()
        {
            // Moving the exam to yesterday leaves nothing running today.
            site.Db.Execute("UPDATE Exams_Monitored SET ExamDate = '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00';");

            var exam = new FenvoRo.Exams().IsExamActiv("anha01");

            Assert.Equal(0, exam.ExamMonitored_ID);
            Assert.Equal("", exam.ExamRule.Rule);
        }

        [Fact]
        public void The_rules_are_given_again_in_the_language_chosen()
        {
            // Asks again for exam 1 in Danish. The header changes language, and the letter is
            // merged again for anha01.
            var rule = new FenvoRo.Exams().ChangeLanguage("anha01", 1, LanguageTypes.Danish);

            Assert.Equal(1, rule.RuleID);
            Assert.Contains("Regler for denne eksamen", rule.RuleHeader);
            Assert.Contains("Anna Hansen", rule.Rule);
        }
    }
}
