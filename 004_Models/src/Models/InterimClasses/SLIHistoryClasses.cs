/*
 * Plain data holders for activity history: an activity type name, a dated comment tied to a user,
 * a dated link between an SLI_ID and a user, and a dated module test.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace GuardianMVC.Models
{
    public class ActivityTypeModel
    {
        public string ActivityType { get; set; }
    }

    public class Comment
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public string PapUser { get; set; }
        public DateTime Notedate { get; set; }
    }

    public class HistoryConnection
    {
        public int SLI_ID { get; set; }

        public int Pap_Users_ID { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Null when no end date is set.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public string FullName { get; set; }

        public string CategoryCode { get; set; }

        public List<GroupingCode> GroupingCodes { get; set; }

        public string Module { get; set; }
    }

    public class ModuleTest
    {
        public string ModuleName { get; set; }
        public string ModuleSubject { get; set; }
        public DateTime Date { get; set; }
    }
}
