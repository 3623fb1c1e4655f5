using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Exam;
using FenvoRo.Services;

namespace FenvoRo
{
    // What the log-in gives the user beside his name: his groups, the roles and rights they give him on his web site,
    // the site's settings for him, his template's settings and his own choices.
    public partial class Global_asax
    {
        /// <summary>The settings of a web site (a row of UMSWebGeneralSettings) that the log-in gives its users.</summary>
        private static void LoadLogInSettings(WebSettings site, DataRow dr, SqlConnection connection)
        {
            site.GlobalAdmin = Convert.ToString(dr["GlobalAdmin"]);
            site.WelcomeAdmin = Convert.ToString(dr["WelcomeAdmin"]);
            site.SickEmployee_Admin = Convert.ToString(dr["SickEmployee_Admin"]);
            site.EmployeeSick_Statistics_Group = Convert.ToString(dr["EmployeeSick_Statistics_Group"]);
            site.LinkCollectionAdmin = Convert.ToString(dr["LinkCollectionAdmin"]);
            site.SmsCsvAdmin = Convert.ToString(dr["SmsCsvAdmin"]);
            site.SMSAccessGroup = Convert.ToString(dr["SMSAccessGroup"]);
            site.SMSLogAccessGroup = Convert.ToString(dr["SMSLogAccessGroup"]);
            site.AbsenceAdminGroup = Convert.ToString(dr["AbsenceAdminGroup"]);
            site.AbsenceIgnoreSearchRestrictionsGroup = Convert.ToString(dr["AbsenceIgnoreSearchRestrictionsGroup"]);
            site.AbsenceStatHeadmasterGroup = Convert.ToString(dr["AbsenceStatHeadmasterGroup"]);
            site.AbsenceStatCounselorGroup = Convert.ToString(dr["AbsenceStatCounselorGroup"]);
            site.AbsenceStatStandardGroup = Convert.ToString(dr["AbsenceStatStandardGroup"]);
            site.AbsenceStatTeacherGroup = Convert.ToString(dr["AbsenceStatTeacherGroup"]);
            site.AbsenceRegisterGroup = Convert.ToString(dr["AbsenceRegisterGroup"]);
            site.AbsenceAllowFutureRegistrationsGroup = Convert.ToString(dr["AbsenceAllowFutureRegistrationsGroup"]);
            site.AbsenceAllowExcludeCourseForeverGroup = Convert.ToString(dr["AbsenceAllowExcludeCourseForeverGroup"]);
            site.AppSelfieAccessGroup = Convert.ToString(dr["AppSelfieAccessGroup"]);
            site.PhotoBoothAccessGroup = Convert.ToString(dr["PhotoBoothAccessGroup"]);
            site.DigitalPostAccessGroup = Convert.ToString(dr["DigitalPostAccessGroup"]);
            site.ConsentAdmin = Convert.ToString(dr["ConsentAdmin"]);
            site.ConsentViewAll = Convert.ToString(dr["ConsentViewAll"]);
            site.AbsenceLessonLength = dr["AbsenceLessonLength"] as int? ?? 45;
            site.AbsenceDefaultCalculationView = (CalculationView)(dr["AbsenceDefaultCalculationView"] as int? ?? 0);
            site.ShowPicturePrivacySetting = dr["ShowPicturePrivacySetting"] as bool? ?? false;
            site.ShowPrivateMail = dr["ShowPrivateMail"] as bool? ?? true;
            site.ShowPrivatePhone = dr["ShowPrivatePhone"] as bool? ?? true;
            site.ShowPrivateMobilePhone = dr["ShowPrivateMobilePhone"] as bool? ?? true;
            site.ShowWorkPhone = dr["ShowWorkPhone"] as bool? ?? true;
            site.ShowWorkMobilePhone = dr["ShowWorkMobilePhone"] as bool? ?? true;
            site.ShowAllowNeverReceiveSMS = dr["ShowAllowNeverReceiveSMS"] as bool? ?? true;

            var command = new SqlCommand("Select ID, GroupName, Description From ExamEditor_Groups Where UMSWebGeneralSettings_ID = @ID Order By Description", connection);
            command.Parameters.AddWithValue("@ID", site.UMSWebGeneralSettings_ID);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    site.ExamEditorGroups.Add(new ExamEditorGroup { ID = (int)reader["ID"], GroupName = Convert.ToString(reader["GroupName"]), Description = Convert.ToString(reader["Description"]) });
                }
            }
        }

        /// <summary>Whether the user is a member of the group (a group of the site's settings; none set: nobody is).</summary>
        private static bool IsMemberOf(UserVariables user, string group) =>
            !string.IsNullOrWhiteSpace(group) && user.ADGroups.Contains(group, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gives the user logging in his groups (GroupMembershipService, by the way his web site logs its users in), the roles
        /// and rights of the site's groups he is a member of, the site's settings for him, what his search may find
        /// (SearchAccessGroupsService), his template's absence settings and links and his own choices.
        /// </summary>
        private static async Task SetUserVariablesAtLogIn(UserVariables user, UMSPrograms program, string input)
        {
            WebSettings site = WebSiteSettings[user.WebSiteID];
            user.ADGroups = (await GroupMembershipService.GetGroupsForUser(user, program, site.UseLoginFrom)).ToArray();
            user.ExternalLoginID = input;

            user.GlobalAdmin = IsMemberOf(user, site.GlobalAdmin);
            user.WelcomeAdmin = IsMemberOf(user, site.WelcomeAdmin);
            user.EmployeeSick_Admin = IsMemberOf(user, site.SickEmployee_Admin);
            user.EmployeeSick_Statistics_Group = IsMemberOf(user, site.EmployeeSick_Statistics_Group);
            user.LinkCollectionAdmin = IsMemberOf(user, site.LinkCollectionAdmin);
            user.SmsCsvAdmin = IsMemberOf(user, site.SmsCsvAdmin);
            user.SMSSendAccess = IsMemberOf(user, site.SMSAccessGroup);
            user.SMSLogFullAccess = IsMemberOf(user, site.SMSLogAccessGroup);
            user.AbsenceAdminGroup = IsMemberOf(user, site.AbsenceAdminGroup);
            user.AbsenceIgnoreSearchRestrictionsGroup = IsMemberOf(user, site.AbsenceIgnoreSearchRestrictionsGroup);
            user.AbsenceStatHeadmasterGroup = IsMemberOf(user, site.AbsenceStatHeadmasterGroup);
            user.AbsenceStatCounselorGroup = IsMemberOf(user, site.AbsenceStatCounselorGroup);
            user.AbsenceStatStandardGroup = IsMemberOf(user, site.AbsenceStatStandardGroup);
            user.AbsenceStatTeacherGroup = IsMemberOf(user, site.AbsenceStatTeacherGroup);
            user.AbsenceRegisterGroup = IsMemberOf(user, site.AbsenceRegisterGroup);
            user.AbsenceAllowFutureRegistrationsGroup = IsMemberOf(user, site.AbsenceAllowFutureRegistrationsGroup);
            user.AbsenceAllowExcludeCourseForeverGroup = IsMemberOf(user, site.AbsenceAllowExcludeCourseForeverGroup);
            user.AppSelfieAccessGroup = IsMemberOf(user, site.AppSelfieAccessGroup);
            user.PhotoBoothMode = IsMemberOf(user, site.PhotoBoothAccessGroup);
            user.DigitalPostAllowed = IsMemberOf(user, site.DigitalPostAccessGroup);
            user.ConsentAdmin = IsMemberOf(user, site.ConsentAdmin);
            user.ConsentViewAll = IsMemberOf(user, site.ConsentViewAll);
            user.ExamEditorGroups = site.ExamEditorGroups.Where(x => IsMemberOf(user, x.GroupName)).ToList();

            user.Absence.AbsenceLessonLength = site.AbsenceLessonLength;
            user.Absence.AbsenceDefaultCalculationView = site.AbsenceDefaultCalculationView;
            user.ShowPicturePrivacySetting = site.ShowPicturePrivacySetting;
            user.ShowPrivateMail = site.ShowPrivateMail;
            user.ShowPrivatePhone = site.ShowPrivatePhone;
            user.ShowPrivateMobilePhone = site.ShowPrivateMobilePhone;
            user.ShowWorkPhone = site.ShowWorkPhone;
            user.ShowWorkMobilePhone = site.ShowWorkMobilePhone;
            user.ShowAllowNeverReceiveSMS = site.ShowAllowNeverReceiveSMS;
            user.SMSAllowUsers2DenySMS = site.ShowAllowNeverReceiveSMS;

            var data = new DataSet();
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
-- his kinds of user
Select Distinct UserTypes_ID From Students Where Studienr = @UserName And UserTypes_ID Is Not Null;

-- the absence settings of his template
Select Top 1 AbsenceSettings.AllowStudentsReason, AbsenceSettings.UseCutoffDay, AbsenceSettings.CutoffDayOfMonth, AbsenceSettings.DaysBack, AbsenceSettings.StudentReasonDaysBack
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join AbsenceSettings On AbsenceSettings.ID = ConfigurationTable.Absence_ID
Where Students.Studienr = @UserName;

-- his choices kept with his number: the send pop-up's, the welcome portals accepted
Select Top 1 SMSSendCopyChecked, SMSAllowReplyChecked, WelcomeAccepted_IDs From ActivitiesSMSPhoneNumbers Where UserName = @UserName;

-- his mail forwarded to his private mail, his template's IT rule accepted
Select (Select Count(*) From MailForwardings Where UserName = @UserName And Domain = @Domain And CreateForwarding = 1) As Forwardings
, (Select Count(*) From ITRulesHistory
   Join ConfigurationTable On ConfigurationTable.ITRules_ID = ITRulesHistory.ITRule_ID
   Join Students On Students.TemplateNumber = ConfigurationTable.Number And Students.Studienr = ITRulesHistory.UserName
   Where ITRulesHistory.UserName = @UserName And ITRulesHistory.AcceptedRules = 1) As AcceptedITRules;

-- the links of his template's link collection
Select Distinct LinksSettings_Links_Xref.Links_ID, LinksSettings_Links_Xref.SortOrder
From Students
Join ConfigurationTable On ConfigurationTable.Number = Students.TemplateNumber
Join LinksSettings_Links_Xref On LinksSettings_Links_Xref.LinksSettings_ID = ConfigurationTable.LinksSettings_ID
Where Students.Studienr = @UserName
Order By LinksSettings_Links_Xref.SortOrder;

-- the templates of guest and multiple users and the group whose members administer them
Select Distinct Number, Template, TypeOfStudent, GUADGroup, MUADGroup
From ConfigurationTable
Where ((TypeOfStudent = 'Guest Users') And (GUADGroup <> '')) Or ((TypeOfStudent = 'Multiple Users') And (MUADGroup <> ''))
Order By Template;

-- the locations that offer SMS alerts
Select Distinct Location.ID, Location.Description
From Location
Join LocationSMSAlerts On LocationSMSAlerts.LocationSettings_ID = Location.ID
Join SMSTemplates On SMSTemplates.ID = LocationSMSAlerts.SMSTemplates_ID And SMSTemplates.EntryType = 3
Order By Location.ID;
", connection);
                command.Parameters.AddWithValue("@UserName", user.UserName);
                command.Parameters.AddWithValue("@Domain", user.Domain ?? "");
                new SqlDataAdapter(command).Fill(data);
            }

            user.UserTypes = data.Tables[0].Rows.Cast<DataRow>().Select(x => (UserTypes)Convert.ToInt32(x["UserTypes_ID"])).ToList();
            foreach (DataRow settings in data.Tables[1].Rows)
            {
                user.Absence.AllowStudentsReason = settings["AllowStudentsReason"] as bool? ?? false;
                user.Absence.UseCutoffDay = settings["UseCutoffDay"] as bool? ?? false;
                user.Absence.CutoffDayOfMonth = settings["CutoffDayOfMonth"] as int? ?? 0;
                user.Absence.DaysBack = settings["DaysBack"] as int? ?? 0;
                user.Absence.StudentReasonDaysBack = settings["StudentReasonDaysBack"] as int? ?? 0;
            }
            foreach (DataRow choices in data.Tables[2].Rows)
            {
                user.smsSendCopyChecked = choices["SMSSendCopyChecked"] as bool? ?? false;
                user.smsAllowReplyChecked = choices["SMSAllowReplyChecked"] as bool? ?? false;
                user.WelcomeAccepted_IDs = Convert.ToString(choices["WelcomeAccepted_IDs"]).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            user.UserinfoMailContactExists = Convert.ToInt32(data.Tables[3].Rows[0]["Forwardings"]) > 0;
            user.AcceptedITRule = Convert.ToInt32(data.Tables[3].Rows[0]["AcceptedITRules"]) > 0;
            user.Links = data.Tables[4].Rows.Cast<DataRow>().Select(x => new Link { Id = Convert.ToInt32(x["Links_ID"]) }).ToList();
            foreach (DataRow template in data.Tables[5].Rows)
            {
                var item = new LstItem { Value = Convert.ToString(template["Number"]), Text = Convert.ToString(template["Template"]) };
                if (Convert.ToString(template["TypeOfStudent"]) == "Guest Users" && site.GULicense && IsMemberOf(user, Convert.ToString(template["GUADGroup"])))
                    user.GU_Groups.Add(item);
                else if (Convert.ToString(template["TypeOfStudent"]) == "Multiple Users" && site.MULicense && IsMemberOf(user, Convert.ToString(template["MUADGroup"])))
                    user.MU_Groups.Add(item);
            }
            // the employees may send SMS alerts to the locations that offer them; none: no SMS alerts
            if (user.UserType == "employee" && data.Tables[6].Rows.Count > 0)
            {
                user.SMSAlertLocations = data.Tables[6].Rows.Cast<DataRow>()
                    .Select(x => new LstItem { Value = Convert.ToString(x["ID"]), Text = Convert.ToString(x["Description"]) }).ToList();
            }

            // what his search may find: the templates of his access groups, of the guest and multiple users he administers;
            // the general search is an employee's when the access groups give him one
            await SearchAccessGroupsService.SearchAccessGroupsSQL(user);
            user.AL_Groups = user.SearchAccessGroupsSQL == "" || user.UserType != "employee" ? null : user.SearchAccessGroupsSQLActivitiesList;
        }
    }
}
