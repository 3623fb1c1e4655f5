using System;
using System.Collections.Generic;
using ELDANOR.Common;
using ELDANOR.Common.SSO;

namespace ELDANOR.Data.Models
{
    /// <summary>
    /// The logged-in user of a web site, kept in the session (Session["UserVariables"]) from the log-in on.
    /// </summary>
    [Serializable]
    public class UserVariables : UserVariablesCore
    {
        public string UserName { get; set; } = "";
        public string Domain { get; set; } = "";
        public string FullName { get; set; } = "";
        public int? SLI_ID { get; set; }
        public int WebSiteID { get; set; }
        public bool GlobalAdmin { get; set; }
        public bool SchemaActive { get; set; }
        public bool WelcomeAdmin { get; set; }
        public bool EmployeeSick_Admin { get; set; }
        public bool EmployeeSick_Statistics_Group { get; set; }
        public bool LinkCollectionAdmin { get; set; }
        public bool SmsCsvAdmin { get; set; }
        public bool KioskMode { get; set; }
        public bool PhotoBoothMode { get; set; }
        public List<string> STIL_Groups { get; set; } = new List<string>();
        public string[] ADGroups { get; set; } = new string[0];
        public LoginFrom LoginFrom { get; set; }
        public LoginProvider? LoginProvider { get; set; }
        public bool AbsenceAllowExcludeCourseForeverGroup { get; set; }
        public bool AbsenceAdminGroup { get; set; }
    }
}
