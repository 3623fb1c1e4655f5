using System;
using System.Collections.Generic;

namespace ELDANOR.Data.Models
{
    // Resetting other users' passwords (the search's "change other password"): whose passwords the user may reset and how.
    public partial class UserVariables
    {
        /// <summary>The directory groups whose members' passwords he may reset, each as "group|..." (the group's name first).</summary>
        public List<string> CSP_GroupsFor { get; set; }
        /// <summary>The templates whose users' passwords he may reset; a primary template gives the right without a group.</summary>
        public List<Template> CSP_GroupsForList { get; set; } = new List<Template>();
        /// <summary>A condition on Students/ConfigurationTable ("And ...") that limits the users he is shown; empty for none.</summary>
        public string CSP_GroupsForSQLStr { get; set; } = "";
        /// <summary>How many users he may reset at once; 0 for no limit.</summary>
        public int CSP_MaxUsers { get; set; }
        public bool CSP_ShowChangePasswordAtNextLogon { get; set; }
        public bool CSP_ForceChangePasswordAtNextLogon { get; set; }
    }
}
