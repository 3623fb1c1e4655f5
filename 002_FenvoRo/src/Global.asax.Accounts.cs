using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using ELDANOR;

namespace FenvoRo
{
    // User accounts: the directory's groups of a user, the SLI person of a user name.
    public partial class Global_asax
    {
        /// <summary>
        /// The SLI person (SLI.ID) of a user name: the student's SLI id of the Students table, else the SLI person whose student
        /// or employee user name it is; 0 when there is none.
        /// </summary>
        public static async Task<int> GetSLIFromUsername(string userName)
        {
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 SLI_ID From Students Where (Studienr = @UserName) And (SLI_ID Is Not Null)", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                object id = await command.ExecuteScalarAsync();
                if (id == null || id == DBNull.Value)
                {
                    command.CommandText = "Select Top 1 ID From SLI Where SLI_ID_Student = @UserName Or SLI_ID_Employee = @UserName";
                    id = await command.ExecuteScalarAsync();
                }
                return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
            }
        }

        /// <summary>Logs that a user was enabled or disabled, by whom and why (DisableEnableLog).</summary>
        public static async Task Write2DisableEnableLog(string byUserName, string userName, string action, string reason)
        {
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Insert Into DisableEnableLog (ByUserName, UserName, Action, Reason, TimeStamp) Values (@ByUserName, @UserName, @Action, @Reason, GETDATE())", connection);
                command.Parameters.AddWithValue("@ByUserName", byUserName ?? "");
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                command.Parameters.AddWithValue("@Action", action ?? "");
                command.Parameters.AddWithValue("@Reason", reason ?? "");
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>The reasons given each time the user was disabled, the latest first, one a line.</summary>
        public static async Task<string> GetAllDisabledReasons(string userName, UserVariables userVariables)
        {
            var reasons = new List<string>();
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Reason From DisableEnableLog Where UserName = @UserName And Action = 'disable' Order By TimeStamp Desc, ID Desc", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                using (var reader = await command.ExecuteReaderAsync())
                    while (await reader.ReadAsync())
                        reasons.Add(Convert.ToString(reader["Reason"]));
            }
            return string.Join("\r\n", reasons);
        }

        /// <summary>The groups of users in the directory (Active Directory).</summary>
        public static partial class AD_WEB
        {
            // "LDAP://server" of a path "LDAP://server/<dn>"
            private static string ServerOf(DirectoryEntry domain)
            {
                int slash = domain.Path.IndexOf('/', "LDAP://".Length);
                return slash < 0 ? domain.Path : domain.Path.Substring(0, slash);
            }

            // a value as it may stand in an LDAP search filter (RFC 4515)
            private static string EscapeFilterValue(string value)
            {
                var text = new System.Text.StringBuilder();
                foreach (char c in value ?? "")
                    if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                        text.Append('\\').Append(((int)c).ToString("x2"));
                    else
                        text.Append(c);
                return text.ToString();
            }

            private static DirectoryEntry FindGroup(string groupName, DirectoryEntry domain) =>
                new DirectorySearcher(domain, "(&(objectClass=group)(cn=" + groupName + "))").FindOne()?.GetDirectoryEntry();

            /// <summary>
            /// The groups the user is a member of, each as its name and its path (LDAP://server/CN=...) on two lines, as the pages
            /// read them (the name by the first line, the path by its text); none when the user is not found.
            /// </summary>
            public static List<string> GetMemberOfGroups(string loginName, DirectoryEntry domain)
            {
                var groups = new List<string>();
                SearchResult user = new DirectorySearcher(domain, "(&(objectClass=user)(sAMAccountName=" + EscapeFilterValue(loginName) + "))", new[] { "memberOf" }).FindOne();
                // (Mono's directory client gives no collection for an attribute the entry lacks)
                if (user?.Properties["memberOf"] != null)
                    foreach (object group in user.Properties["memberOf"])
                        groups.Add(Convert.ToString(group).Split(',')[0].Split('=').Last() + "\r\n" + ServerOf(domain) + "/" + group);
                return groups;
            }

            /// <summary>Makes a security group in the organizational unit (the domain's root when none is given); a group that exists stays as it is.</summary>
            public static void CreateSecurityGroupNoErrorHandling(string groupName, string samAccountName, string organizationalUnit, string description, DirectoryEntry domain)
            {
                if (FindGroup(groupName, domain) != null)
                    return;
                // the unit is bound with the service account the domain's entry was opened with
                string password = domainAccounts?.FirstOrDefault(account => account.Username == domain.Username)?.Password;
                DirectoryEntry parent = string.IsNullOrWhiteSpace(organizationalUnit) ? domain : new DirectoryEntry(ServerOf(domain) + "/" + organizationalUnit, domain.Username, password);
                DirectoryEntry group = parent.Children.Add("CN=" + groupName, "group");
                group.Properties["objectClass"].Value = "group";
                group.Properties["sAMAccountName"].Value = samAccountName;
                if (!string.IsNullOrWhiteSpace(description))
                    group.Properties["description"].Value = description;
                group.CommitChanges();
            }

            /// <summary>Disables or enables the user's account (ACCOUNTDISABLE, bit 2 of userAccountControl).</summary>
            public static void DisableEnableNoErrorHandling(string loginName, bool disable, bool enable, DirectoryEntry domain)
            {
                DirectoryEntry user = GetUserInfoNew(loginName, domain)?.GetDirectoryEntry() ?? throw new UMSException("User '" + loginName + "' not found", ELDANOR.UMSExceptionCode.UserNotFound);
                int flags = user.Properties["userAccountControl"]?.Value == null ? 512 : Convert.ToInt32(user.Properties["userAccountControl"].Value);
                if (disable)
                    flags |= 2;
                else if (enable)
                    flags &= ~2;
                // written as its text, as LDAP carries it (Mono's directory client sends text values only)
                user.Properties["userAccountControl"].Value = flags.ToString();
                user.CommitChanges();
            }

            /// <summary>Makes the user a member of the group; nothing happens when he already is one.</summary>
            public static void AddUser2GroupNoErrorHandling(string groupName, string loginName, DirectoryEntry domain)
            {
                DirectoryEntry group = FindGroup(groupName, domain) ?? throw new UMSException("Group '" + groupName + "' not found", ELDANOR.UMSExceptionCode.ObjectNotFound);
                DirectoryEntry user = GetUserInfoNew(loginName, domain)?.GetDirectoryEntry() ?? throw new UMSException("User '" + loginName + "' not found", ELDANOR.UMSExceptionCode.UserNotFound);
                string dn = Convert.ToString(user.Properties["distinguishedName"].Value);
                if (group.Properties["member"].Contains(dn))
                    return;
                group.Properties["member"].Add(dn);
                group.CommitChanges();
            }
        }
    }
}

namespace Utilities
{
    /// <summary>The directory helpers as an object, as some pages hold them (the same work as Global_asax.AD_WEB).</summary>
    public class AD
    {
        public bool IsUserDisabledInAD(string loginName, DirectoryEntry domain) => FenvoRo.Global_asax.AD_WEB.IsUserDisabledInAD(loginName, domain);
    }
}

namespace FenvoRo.Utilities
{
    /// <summary>The same directory helpers under the site's own Utilities namespace, which pages in namespace FenvoRo reach as Utilities.AD.</summary>
    public class AD : global::Utilities.AD
    {
    }
}
