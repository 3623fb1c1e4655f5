/*
 * Turns a web site's settings row into WebSettings, then, at each log-in, turns those settings and
 * the user's group memberships into the rights, display flags and choices kept in his
 * UserVariables. LoadLogInSettings reads the site's row and its exam editor groups and must have
 * run for the user's WebSiteID before SetUserVariablesAtLogIn uses it. SetUserVariablesAtLogIn
 * first fills ADGroups, because every IsMemberOf test reads them. It then runs one batch of nine
 * queries and reads the result tables by position. TemplateRight turns the template table into the
 * four forms of a template right, and the search services run last on the finished variables.
 */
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
            // Convert.ToString turns a DBNull into an empty string, so a group column left null
            // names no group, and IsMemberOf then gives every user false for it.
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
            // as int? gives null both for a DBNull and for a boxed value that is not an int, so in
            // either case the lesson length falls back to 45.
            site.AbsenceLessonLength = dr["AbsenceLessonLength"] as int? ?? 45;
            // The cast to CalculationView is not checked: any stored integer becomes an enum
            // value, and a null becomes the value 0.
            site.AbsenceDefaultCalculationView = (CalculationView)(dr["AbsenceDefaultCalculationView"] as int? ?? 0);
            site.ShowPicturePrivacySetting = dr["ShowPicturePrivacySetting"] as bool? ?? false;
            // Unlike most flags in this row, the private and work contact flags default to true,
            // so a null column shows the field.
            site.ShowPrivateMail = dr["ShowPrivateMail"] as bool? ?? true;
            site.ShowPrivatePhone = dr["ShowPrivatePhone"] as bool? ?? true;
            site.ShowPrivateMobilePhone = dr["ShowPrivateMobilePhone"] as bool? ?? true;
            site.ShowWorkPhone = dr["ShowWorkPhone"] as bool? ?? true;
            site.ShowWorkMobilePhone = dr["ShowWorkMobilePhone"] as bool? ?? true;
            site.ShowAllowNeverReceiveSMS = dr["ShowAllowNeverReceiveSMS"] as bool? ?? true;
            site.KioskModeGroup = Convert.ToString(dr["KioskModeGroup"]);
            site.PowersaveGroup = Convert.ToString(dr["PowersaveGroup"]);
            site.GroupFoldersGroup = Convert.ToString(dr["GroupFoldersGroup"]);
            site.Subscription_SendNewsGroup = Convert.ToString(dr["Subscription_SendNewsGroup"]);
            site.UserInfoSelfieEnabledGroup = Convert.ToString(dr["UserInfoSelfieEnabledGroup"]);
            site.Kiosk_AllowPasswordChangeGroup = Convert.ToString(dr["Kiosk_AllowPasswordChangeGroup"]);
            // A null CSP_MaxUsers gives 0 and a null UserinfoMailSetting gives -1; both values are
            // passed on unchanged to each user at log-in.
            site.CSP_MaxUsers = dr["CSP_MaxUsers"] as int? ?? 0;
            site.UserinfoMailSetting = dr["UserinfoMailSetting"] as int? ?? -1;
            site.CSP_ShowChangePasswordAtNextLogon = dr["CSP_ShowChangePasswordAtNextLogon"] as bool? ?? false;
            site.CSP_ForceChangePasswordAtNextLogon = dr["CSP_ForceChangePasswordAtNextLogon"] as bool? ?? false;
            site.KioskSSNClearText = dr["KioskSSNClearText"] as bool? ?? false;
            site.ShowMobilephoneStudent = dr["ShowMobilephoneStudent"] as bool? ?? false;
            site.ShowMobilephoneEmployee = dr["ShowMobilephoneEmployee"] as bool? ?? false;
            site.ShowWorkphoneEmployee = dr["ShowWorkphoneEmployee"] as bool? ?? false;
            site.ShowWorkmobilephoneEmployee = dr["ShowWorkmobilephoneEmployee"] as bool? ?? false;
            site.ShowUniLoginEmployees = dr["ShowUniLoginEmployees"] as bool? ?? false;
            site.ShowUniLoginStudents = dr["ShowUniLoginStudents"] as bool? ?? false;
            site.ShowEmployeeSSN = dr["ShowEmployeeSSN"] as bool? ?? false;
            site.ShowCPR = dr["ShowCPR"] as bool? ?? false;
            site.ShowBirthdayEmployees = dr["ShowBirthdayEmployees"] as bool? ?? false;
            site.ShowBirthdayStudents = dr["ShowBirthdayStudents"] as bool? ?? false;
            site.ShowUPN = dr["ShowUPN"] as bool? ?? false;
            site.ShowStudentPictures = dr["ShowStudentPictures"] as bool? ?? false;
            site.ShowEmployeePictures = dr["ShowEmployeePictures"] as bool? ?? false;
            site.Subscription_ShowNews = dr["Subscription_ShowNews"] as bool? ?? false;
            site.Subscription_ShowTimeTable = dr["Subscription_ShowTimeTable"] as bool? ?? false;
            site.Subscription_ShowTimeTableChanges = dr["Subscription_ShowTimeTableChanges"] as bool? ?? false;
            site.Subscription_ShowGrades = dr["Subscription_ShowGrades"] as bool? ?? false;
            site.AllowEmployeesToChangeAbsenceStatus = dr["AllowEmployeesToChangeAbsenceStatus"] as bool? ?? false;

            // Uses the caller's connection, which must already be open. The groups are read in
            // order of their description, and the site's list keeps that order.
            var command = new SqlCommand("Select ID, GroupName, Description From ExamEditor_Groups Where UMSWebGeneralSettings_ID = @ID Order By Description", connection);
            command.Parameters.AddWithValue("@ID", site.UMSWebGeneralSettings_ID);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The group name is stored in lower case. IsMemberOf compares without regard
                    // to case, so this does not change who matches. The (int) cast needs the ID
                    // column to be an int.
                    site.ExamEditorGroups.Add(new ExamEditorGroup { ID = (int)reader["ID"], GroupName = Convert.ToString(reader["GroupName"]).ToLower(), Description = Convert.ToString(reader["Description"]) });
                }
            }
        }

        /// <summary>Whether the user is a member of the group (a group of the site's settings; none set: nobody is).</summary>
        private static bool IsMemberOf(UserVariables user, string group) =>
            !string.IsNullOrWhiteSpace(group) && user.ADGroups.Contains(group, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A right over the templates (ConfigurationTable) whose group in the column the user is a member of, in the forms the pages read:
        /// the groups (null for none), the templates as "name|number", the templates, and the condition on Students that keeps to them.
        /// </summary>
        private static (List<string> groups, List<string> groupsFor, List<Template> list, string sql) TemplateRight(UserVariables user, DataTable templates, string column)
        {
            // Keeps each template row whose group in the given column is one of the user's groups;
            // an empty or whitespace group never matches.
            var rows = templates.Rows.Cast<DataRow>().Where(x => IsMemberOf(user, Convert.ToString(x[column]))).ToList();
            // No template matches: the groups and the "name|number" list are null, the template
            // list is empty, and the condition is "", so a caller can append it to a query as it
            // stands.
            if (rows.Count == 0)
                return (null, null, new List<Template>(), "");
            // Example: rows (Number 3, Template "A") and (Number 7, Template "B") that both name
            // group "g" give groups ["g"] (distinct), ["A|3", "B|7"], two Template objects, and
            // "And Students.TemplateNumber In (3, 7)". The numbers are written into the text from
            // the table, not passed as parameters.
            return (rows.Select(x => Convert.ToString(x[column])).Distinct().ToList(), rows.Select(x => x["Template"] + "|" + x["Number"]).ToList(),
                rows.Select(x => new Template { Number = Convert.ToInt32(x["Number"]), Name = Convert.ToString(x["Template"]), PrimaryTemplate = true }).ToList(),
                "And Students.TemplateNumber In (" + string.Join(", ", rows.Select(x => x["Number"])) + ")");
        }

        /// <summary>
        /// Gives the user logging in his groups (GroupMembershipService, by the way his web site logs its users in), the roles
        /// and rights of the site's groups he is a member of, the site's settings for him, what his search may find
        /// (SearchAccessGroupsService), his template's absence settings and links and his own choices.
        /// </summary>
        private static async Task SetUserVariablesAtLogIn(UserVariables user, UMSPrograms program, string input)
        {
            // The site's settings must already be loaded for the user's WebSiteID; the rights and
            // flags below come from them.
            WebSettings site = WebSiteSettings[user.WebSiteID];
            // Which source GroupMembershipService asks depends on site.UseLoginFrom. ADGroups must
            // be set before any IsMemberOf call below, since each call reads them.
            user.ADGroups = (await GroupMembershipService.GetGroupsForUser(user, program, site.UseLoginFrom)).ToArray();
            user.ExternalLoginID = input;

            // Each of these rights is true only when the site names a group and the user is a
            // member of it, compared without regard to case.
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
            // He gets those of the site's exam editor groups whose lower-cased name is among his
            // groups, in the site's order.
            user.ExamEditorGroups = site.ExamEditorGroups.Where(x => IsMemberOf(user, x.GroupName)).ToList();
            user.KioskMode = IsMemberOf(user, site.KioskModeGroup);
            user.Powersave = IsMemberOf(user, site.PowersaveGroup);
            user.GroupFolders = IsMemberOf(user, site.GroupFoldersGroup);
            user.Subscription_SendNews = IsMemberOf(user, site.Subscription_SendNewsGroup);
            user.UserInfoSelfieEnabled = IsMemberOf(user, site.UserInfoSelfieEnabledGroup);

            user.Absence.AbsenceLessonLength = site.AbsenceLessonLength;
            user.Absence.AbsenceDefaultCalculationView = site.AbsenceDefaultCalculationView;
            user.ShowPicturePrivacySetting = site.ShowPicturePrivacySetting;
            user.ShowPrivateMail = site.ShowPrivateMail;
            user.ShowPrivatePhone = site.ShowPrivatePhone;
            user.ShowPrivateMobilePhone = site.ShowPrivateMobilePhone;
            user.ShowWorkPhone = site.ShowWorkPhone;
            user.ShowWorkMobilePhone = site.ShowWorkMobilePhone;
            user.ShowAllowNeverReceiveSMS = site.ShowAllowNeverReceiveSMS;
            // SMSAllowUsers2DenySMS is set from the same site value as ShowAllowNeverReceiveSMS.
            user.SMSAllowUsers2DenySMS = site.ShowAllowNeverReceiveSMS;
            // The site's group name itself is copied here. It is not tested with IsMemberOf like
            // KioskModeGroup above.
            user.Kiosk_AllowPasswordChangeGroup = site.Kiosk_AllowPasswordChangeGroup;
            user.CSP_MaxUsers = site.CSP_MaxUsers;
            user.UserinfoMailSetting = site.UserinfoMailSetting;
            user.CSP_ShowChangePasswordAtNextLogon = site.CSP_ShowChangePasswordAtNextLogon;
            user.CSP_ForceChangePasswordAtNextLogon = site.CSP_ForceChangePasswordAtNextLogon;
            user.KioskSSNClearText = site.KioskSSNClearText;
            user.ShowMobilephoneStudent = site.ShowMobilephoneStudent;
            user.ShowMobilephoneEmployee = site.ShowMobilephoneEmployee;
            user.ShowWorkphoneEmployee = site.ShowWorkphoneEmployee;
            user.ShowWorkmobilephoneEmployee = site.ShowWorkmobilephoneEmployee;
            user.ShowUniLoginEmployees = site.ShowUniLoginEmployees;
            user.ShowUniLoginStudents = site.ShowUniLoginStudents;
            user.ShowEmployeeSSN = site.ShowEmployeeSSN;
            user.ShowCPR = site.ShowCPR;
            user.ShowBirthdayEmployees = site.ShowBirthdayEmployees;
            user.ShowBirthdayStudents = site.ShowBirthdayStudents;
            user.ShowUPN = site.ShowUPN;
            user.ShowStudentPictures = site.ShowStudentPictures;
            user.ShowEmployeePictures = site.ShowEmployeePictures;
            user.Subscription_ShowNews = site.Subscription_ShowNews;
            user.Subscription_ShowTimeTable = site.Subscription_ShowTimeTable;
            user.Subscription_ShowTimeTableChanges = site.Subscription_ShowTimeTableChanges;
            user.Subscription_ShowGrades = site.Subscription_ShowGrades;
            user.Absence.AllowEmployeesToChangeAbsenceStatus = site.AllowEmployeesToChangeAbsenceStatus;

            // One command returns nine result sets. Fill puts them in Tables[0] to Tables[8] in
            // the order of the selects, and the code below reads them by that index. Adding,
            // removing or moving a select shifts every later index.
            var data = new DataSet();
            // This method catches no errors from connecting or querying, so any such failure
            // leaves the log-in as an exception.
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

-- his choices kept with his number: the send pop-up's, the welcome portals accepted, the absence protocol's pictures shown
Select Top 1 SMSSendCopyChecked, SMSAllowReplyChecked, WelcomeAccepted_IDs, AbsenceShowPicts From ActivitiesSMSPhoneNumbers Where UserName = @UserName;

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

-- the templates and the groups whose members may reset their users' passwords, disable and enable them, block their internet
Select Number, Template, CSPADGroup, DisableEnableADGroup, InternetBlockADGroup From ConfigurationTable Order By Template;

-- the STIL institutions and the groups whose members administer them
Select ID, InstitutionNumber, STILADGroup From UNICAccountSettings Order By ID;
", connection);
                command.Parameters.AddWithValue("@UserName", user.UserName);
                // A null domain is sent as an empty string, so the forwarding count then looks for
                // rows with an empty domain.
                command.Parameters.AddWithValue("@Domain", user.Domain ?? "");
                new SqlDataAdapter(command).Fill(data);
            }

            // Each distinct user type id of his student rows becomes a UserTypes value. There are
            // no rows when he has no student row.
            user.UserTypes = data.Tables[0].Rows.Cast<DataRow>().Select(x => (UserTypes)Convert.ToInt32(x["UserTypes_ID"])).ToList();
            // Top 1 gives at most one row. When his template has no absence settings, the loop
            // does not run and user.Absence keeps the values it already had.
            foreach (DataRow settings in data.Tables[1].Rows)
            {
                user.Absence.AllowStudentsReason = settings["AllowStudentsReason"] as bool? ?? false;
                user.Absence.UseCutoffDay = settings["UseCutoffDay"] as bool? ?? false;
                user.Absence.CutoffDayOfMonth = settings["CutoffDayOfMonth"] as int? ?? 0;
                user.Absence.DaysBack = settings["DaysBack"] as int? ?? 0;
                user.Absence.StudentReasonDaysBack = settings["StudentReasonDaysBack"] as int? ?? 0;
            }
            // At most one row. With no row, his send pop-up choices, accepted welcome portals and
            // picture choice stay as they were.
            foreach (DataRow choices in data.Tables[2].Rows)
            {
                user.smsSendCopyChecked = choices["SMSSendCopyChecked"] as bool? ?? false;
                user.smsAllowReplyChecked = choices["SMSAllowReplyChecked"] as bool? ?? false;
                user.Absence.AbsenceShowPicts = choices["AbsenceShowPicts"] as bool? ?? false;
                // The accepted ids are stored one per line. Splitting on CR and LF and dropping
                // empty entries turns "3\r\n12\r\n" into [3, 12], and a null becomes an empty
                // list. An entry that is not a number makes int.Parse throw.
                user.WelcomeAccepted_IDs = Convert.ToString(choices["WelcomeAccepted_IDs"]).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            // This select holds only two scalar subqueries, so it always returns exactly one row
            // and Rows[0] exists. A count above zero sets each flag.
            user.UserinfoMailContactExists = Convert.ToInt32(data.Tables[3].Rows[0]["Forwardings"]) > 0;
            user.AcceptedITRule = Convert.ToInt32(data.Tables[3].Rows[0]["AcceptedITRules"]) > 0;
            // Each link carries only its id, in the collection's sort order; Distinct over id and
            // sort order can list an id twice if it has two sort orders.
            user.Links = data.Tables[4].Rows.Cast<DataRow>().Select(x => new Link { Id = Convert.ToInt32(x["Links_ID"]) }).ToList();
            // This table holds only guest templates with a GUADGroup and multiple-user templates
            // with an MUADGroup. A row joins GU_Groups or MU_Groups only when the site holds that
            // license and he is a member of its group.
            foreach (DataRow template in data.Tables[5].Rows)
            {
                var item = new LstItem { Value = Convert.ToString(template["Number"]), Text = Convert.ToString(template["Template"]) };
                if (Convert.ToString(template["TypeOfStudent"]) == "Guest Users" && site.GULicense && IsMemberOf(user, Convert.ToString(template["GUADGroup"])))
                    user.GU_Groups.Add(item);
                else if (Convert.ToString(template["TypeOfStudent"]) == "Multiple Users" && site.MULicense && IsMemberOf(user, Convert.ToString(template["MUADGroup"])))
                    user.MU_Groups.Add(item);
            }
            // the templates whose group he is a member of: he may reset their users' passwords, disable and enable them, block their internet
            (user.CSP_Groups, user.CSP_GroupsFor, user.CSP_GroupsForList, user.CSP_GroupsForSQLStr) = TemplateRight(user, data.Tables[7], "CSPADGroup");
            (user.DisableEnable_Groups, user.DisableEnable_GroupsFor, user.DisableEnable_GroupsForList, user.DisableEnable_GroupsForSQLStr) = TemplateRight(user, data.Tables[7], "DisableEnableADGroup");
            // Only the groups are kept for blocking the internet: null when no template's
            // InternetBlockADGroup is one of his groups.
            user.Internet_Block_Groups = TemplateRight(user, data.Tables[7], "InternetBlockADGroup").groups;
            // He gets each STIL institution whose group he is a member of, with its settings id
            // and institution number.
            user.STIL_Groups = data.Tables[8].Rows.Cast<DataRow>().Where(x => IsMemberOf(user, Convert.ToString(x["STILADGroup"])))
                .Select(x => new STILGroup { UNICAccountSettings_ID = Convert.ToInt32(x["ID"]), InstitutionNumber = Convert.ToString(x["InstitutionNumber"]) }).ToList();
            // the employees may send SMS alerts to the locations that offer them; none: no SMS alerts
            if (user.UserType == "employee" && data.Tables[6].Rows.Count > 0)
            {
                // Only this branch sets SMSAlertLocations. For a user who is not an employee, or
                // when no location offers alerts, it keeps its earlier value.
                user.SMSAlertLocations = data.Tables[6].Rows.Cast<DataRow>()
                    .Select(x => new LstItem { Value = Convert.ToString(x["ID"]), Text = Convert.ToString(x["Description"]) }).ToList();
            }

            // what his search may find: the templates of his access groups, of the guest and multiple users he administers;
            // the general search is an employee's when the access groups give him one
            await SearchAccessGroupsService.SearchAccessGroupsSQL(user);
            // This reads the values SearchAccessGroupsSQL has just set, so it must follow that
            // call. AL_Groups is null unless he is an employee and his search condition is not
            // empty.
            user.AL_Groups = user.SearchAccessGroupsSQL == "" || user.UserType != "employee" ? null : user.SearchAccessGroupsSQLActivitiesList;
            // a teacher of the absence statistics' teacher group: the students and activities of his lessons
            await SearchResultControl.LoadAllowedAbsenceObjects(user);
        }
    }
}
