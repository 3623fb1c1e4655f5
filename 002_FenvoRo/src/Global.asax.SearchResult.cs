using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    // What the search result list (SearchResultControl) uses of the site: the selection of the list's check boxes,
    // the CSV of the selected users, internet blocks in the directory, the absence colours and status names.
    public partial class Global_asax
    {
        /// <summary>The folder of the UMS programs (AddUser.exe) and the ini file they are started with.</summary>
        public static string UMSInstallLocation = "";
        public static FileInfo inifile;

        /// <summary>When an absence registration was last changed on this site.</summary>
        public static DateTime LastAbsenceChange;

        public static AbsenceSettingsCls AbsenceSettings = new AbsenceSettingsCls();

        /// <summary>The site's absence settings: the colours of the four absence codes, when lessons move to the statistics tables, card presence.</summary>
        [Serializable]
        public class AbsenceSettingsCls
        {
            public bool AbsenceCardPresent { get; set; }
            public int DaysBackBeforeStat { get; set; }
            public AbsenceColorCls[] AbsenceColor { get; set; } =
                Enumerable.Range(0, 4).Select(code => new AbsenceColorCls(code)).ToArray();
        }

        [Serializable]
        public class AbsenceColorCls
        {
            public AbsenceColorCls(int code)
            {
                register_multidiv_cssclass = "MultiAppointmentDiv_" + code;
                register_PersonCard_cssclass = "PersonCard_" + code;
                register_PersonCard_NoPict_cssclass = "PersonCardNoPict_" + code;
            }

            public string htmlcolour { get; set; } = "";
            public string register_multidiv_cssclass { get; set; }
            public string register_PersonCard_cssclass { get; set; }
            public string register_PersonCard_NoPict_cssclass { get; set; }
        }

        /// <summary>
        /// The status a click on a lesson gives: the paint mode chosen (0-3), or with no paint mode the next code after the current one.
        /// </summary>
        public static AbsenceCodes GetNextAbsenceCode(int webSiteID, AbsenceCodes currentCode, int paintMode)
        {
            if (Enum.IsDefined(typeof(AbsenceCodes), paintMode))
                return (AbsenceCodes)paintMode;
            return (AbsenceCodes)(((int)currentCode + 1) % 4);
        }

        /// <summary>The table of the objects selected in a result list.</summary>
        public static DataTable Init_ResultView()
        {
            var dt = new DataTable("SelectedIDs");
            foreach (var name in new[] { "UserName", "Name", "Type", "blockID", "blockFrom", "blockTo" })
                dt.Columns.Add(name, typeof(string));
            // whether a selected user is disabled (the change-password pop-up refuses those); the search's rows are not
            dt.Columns.Add(new DataColumn("Disabled", typeof(bool)) { DefaultValue = false });
            return dt;
        }

        /// <summary>
        /// Adds the checked rows of a result list to the selection (each once) and returns them as the hidden field holds them;
        /// uncheck clears the list's check boxes afterwards.
        /// </summary>
        public static string SaveCheckboxes(DataTable selected, DataList dataList, bool uncheck = false)
        {
            var saved = new List<string>();
            foreach (DataListItem item in dataList.Items)
            {
                if (!(item.FindControl("Selected") is CheckBox box) || !box.Checked)
                    continue;
                string type = (item.FindControl("lblObjectTypeShort") as Label)?.Text ?? "";
                string login = (item.FindControl("lblLoginName") as Label)?.Text ?? "";
                string name = (item.FindControl("lblObjectName") as Label)?.Text ?? "";
                string key = type + "¤" + login + "¤" + name;
                if (saved.Contains(key))
                    continue;
                saved.Add(key);
                var row = selected.NewRow();
                row["UserName"] = login;
                row["Name"] = name;
                row["Type"] = type;
                selected.Rows.Add(row);
                if (uncheck)
                    box.Checked = false;
            }
            return string.Join("|", saved);
        }

        /// <summary>
        /// Sends the selected users as a CSV file (login;name;type): an activity gives its members, with includeFuture also
        /// those who join it later.
        /// </summary>
        public static async Task MakeCSVFile(DataTable selectedObjects, UserVariables userVariables, bool drillDown, string searchScope,
            string searchObject, string displayName, bool includeFuture, HttpResponse response)
        {
            var csv = new StringBuilder("LOGIN;DISPLAYNAME;TYPE\r\n");
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                foreach (DataRow row in (selectedObjects ?? Init_ResultView()).Rows)
                {
                    if (Convert.ToString(row["Type"]) != "A")
                    {
                        csv.Append(row["UserName"] + ";" + row["Name"] + ";" + row["Type"] + "\r\n");
                        continue;
                    }
                    var command = new SqlCommand(@"
Select Distinct Studienr, FullName, UserTypes_ID From Students
Where (Aktivitet = @Activity)" + (includeFuture ? "" : @"
And (ELEV_I_SKOLEFORLOB_StartDato Is Null Or ELEV_I_SKOLEFORLOB_StartDato <= GetDate())") + @"
Order By FullName", connection);
                    command.Parameters.AddWithValue("@Activity", Convert.ToString(row["UserName"]));
                    using (var reader = await command.ExecuteReaderAsync())
                        while (await reader.ReadAsync())
                            csv.Append(reader["Studienr"] + ";" + reader["FullName"] + ";" + (Convert.ToInt32(reader["UserTypes_ID"]) == (int)UserTypes.Employee ? "E" : "S") + "\r\n");
                }
            }
            response.Clear();
            response.ContentType = "text/csv";
            response.ContentEncoding = Encoding.UTF8;
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + (string.IsNullOrWhiteSpace(displayName) ? "export" : displayName) + ".csv\"");
            response.Write(csv.ToString());
            response.End();
        }

        /// <summary>The directory (LDAP) of a domain.</summary>
        public static DirectoryEntry Connect2Domain(string domainName) => new DirectoryEntry("LDAP://" + domainName);

        /// <summary>Puts the users of internet blocks (rows ID, UserName, PutInADGroup) into their block group, or takes them out of it.</summary>
        public static void InternetBlockAddRemove(DataSet blocks, bool add)
        {
            foreach (DataRow row in blocks.Tables[0].Rows)
            {
                string group = Convert.ToString(row["PutInADGroup"]);
                string userName = Convert.ToString(row["UserName"]);
                if (string.IsNullOrWhiteSpace(group) || string.IsNullOrWhiteSpace(userName))
                    continue;
                using (var root = new DirectoryEntry())
                {
                    var groupEntry = new DirectorySearcher(root, "(&(objectClass=group)(cn=" + group + "))").FindOne()?.GetDirectoryEntry();
                    var userEntry = new DirectorySearcher(root, "(&(objectClass=user)(sAMAccountName=" + userName + "))").FindOne()?.GetDirectoryEntry();
                    if (groupEntry == null || userEntry == null)
                        continue;
                    string dn = Convert.ToString(userEntry.Properties["distinguishedName"].Value);
                    bool member = groupEntry.Properties["member"].Contains(dn);
                    if (add && !member)
                        groupEntry.Properties["member"].Add(dn);
                    else if (!add && member)
                        groupEntry.Properties["member"].Remove(dn);
                    groupEntry.CommitChanges();
                }
            }
        }

        /// <summary>Look-ups of users in the directory (Active Directory).</summary>
        public static partial class AD_WEB
        {
            public static SearchResult GetUserInfoNew(string loginName, DirectoryEntry domain) =>
                new DirectorySearcher(domain, "(&(objectClass=user)(sAMAccountName=" + EscapeFilterValue(loginName) + "))").FindOne();

            public static bool IsUserDisabledInAD(string loginName, DirectoryEntry domain)
            {
                var user = GetUserInfoNew(loginName, domain);
                // ACCOUNTDISABLE is bit 2 of userAccountControl
                return user != null && user.Properties["userAccountControl"].Count > 0 && (Convert.ToInt32(user.Properties["userAccountControl"][0]) & 2) != 0;
            }
        }

        /// <summary>The civil registration number (CPR) of a user.</summary>
        public static async Task<string> GetCPR(string userName)
        {
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("SELECT TOP 1 cpr FROM Students WHERE STUDIENR = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                return Convert.ToString(await command.ExecuteScalarAsync());
            }
        }

        public static CultureInfo GetCultureInfo(LanguageCodes languageCode) => CultureInfo.GetCultureInfo((int)languageCode);

        /// <summary>The users among the logins that have a mobile phone number.</summary>
        public static async Task<List<Dallefen.Common.UserInfo>> GetPhoneNumbers(List<string> logins)
        {
            var users = new List<Dallefen.Common.UserInfo>();
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Distinct Studienr, MobilePhone From Students Where (IsNull(MobilePhone, '') <> '') And (Studienr In ({0}))", connection);
                command.CommandText = string.Format(command.CommandText, string.Join(", ", command.AddArrayParameters("login", logins).Select(p => p.ParameterName)));
                using (var reader = await command.ExecuteReaderAsync())
                    while (await reader.ReadAsync())
                        users.Add(new Dallefen.Common.UserInfo { Username = Convert.ToString(reader["Studienr"]), MobilePhone = Convert.ToString(reader["MobilePhone"]) });
            }
            return users;
        }
    }
}

namespace FenvoRo.Dallefen.Common
{
    /// <summary>A user with his phone number.</summary>
    public partial class UserInfo
    {
        public string Username { get; set; }
        public string MobilePhone { get; set; }
    }
}
