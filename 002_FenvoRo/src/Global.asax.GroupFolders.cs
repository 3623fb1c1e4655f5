using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // Group folders: the members of a group folder as the site keeps them (GroupFolder) and as the directory holds them.
    public partial class Global_asax
    {
        /// <summary>The user names of a group folder's members (GroupFolder.UserNames, separated by ';'); null when the site has no such group folder.</summary>
        public static async Task<List<string>> GetMembersInGroupFromDB(string groupFolderName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 UserNames From GroupFolder Where GroupFolderName = @GroupName", connection);
                command.Parameters.AddWithValue("@GroupName", groupFolderName ?? "");
                object userNames = await command.ExecuteScalarAsync();
                if (userNames == null)
                    return null;
                return Convert.ToString(userNames).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
            }
        }

        public static partial class AD_WEB
        {
            /// <summary>
            /// The members of a directory group, each as its name (cn) and its user name (sAMAccountName) on two lines; null when the
            /// directory has no such group.
            /// </summary>
            public static List<string> GetMembersInGroupNoErrorHandling(string groupName, DirectoryEntry domain)
            {
                SearchResult group = new DirectorySearcher(domain, "(&(objectClass=group)(cn=" + EscapeGroupNameForFilter(groupName) + "))", new[] { "member" }).FindOne();
                if (group == null)
                    return null;
                var members = new List<string>();
                // (Mono's directory client gives no collection for an attribute the entry lacks)
                if (group.Properties["member"] != null)
                    foreach (object member in group.Properties["member"])
                    {
                        SearchResult user = new DirectorySearcher(domain, "(&(objectClass=user)(distinguishedName=" + member + "))", new[] { "cn", "sAMAccountName" }).FindOne();
                        if (user != null)
                            members.Add(Convert.ToString(user.Properties["cn"][0]) + "\r\n" + Convert.ToString(user.Properties["sAMAccountName"][0]));
                    }
                return members;
            }

            private static string EscapeGroupNameForFilter(string value)
            {
                var sb = new System.Text.StringBuilder();
                foreach (char c in value ?? "")
                {
                    switch (c)
                    {
                        case '\\': sb.Append("\\5c"); break;
                        case '*': sb.Append("\\2a"); break;
                        case '(': sb.Append("\\28"); break;
                        case ')': sb.Append("\\29"); break;
                        case '\0': sb.Append("\\00"); break;
                        default: sb.Append(c); break;
                    }
                }
                return sb.ToString();
            }
        }
    }
}
