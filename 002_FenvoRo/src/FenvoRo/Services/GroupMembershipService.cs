using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;

namespace FenvoRo.Services
{
    /// <summary>The groups a user is a member of, by name in lower case.</summary>
    public static class GroupMembershipService
    {
        /// <summary>
        /// For a site whose users log in from Active Directory the groups of the user's account in his domain's directory
        /// (read with the domain's service account); else the groups his log-in gave him (UserVariables.ADGroups).
        /// </summary>
        public static Task<List<string>> GetGroupsForUser(UserVariables user, UMSPrograms program, LoginFrom loginFrom)
        {
            var groups = new List<string>();
            DomainAccount account = Global_asax.domainAccounts?.FirstOrDefault(x => string.Equals(x.Domain, user.Domain, System.StringComparison.OrdinalIgnoreCase));
            if ((loginFrom == LoginFrom.InternalAD || loginFrom == LoginFrom.ExternalAD) && account != null)
            {
                using (var domain = new DirectoryEntry("LDAP://" + account.Domain, account.Username, account.Password))
                {
                    // each group is its name and its path on two lines
                    foreach (string group in Global_asax.AD_WEB.GetMemberOfGroups(user.UserName, domain))
                        groups.Add(group.Split(new[] { "\r\n" }, System.StringSplitOptions.None)[0]);
                }
            }
            else
            {
                groups.AddRange(user.ADGroups ?? new string[0]);
            }
            return Task.FromResult(groups.Select(x => x.ToLower()).ToList());
        }
    }
}
