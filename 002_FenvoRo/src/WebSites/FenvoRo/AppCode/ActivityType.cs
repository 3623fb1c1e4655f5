/*
 * Serializable record for one activity: identifiers, display texts, and linked user types and
 * access group names.
 */
using System;
using System.Collections.Generic;
using ELDANOR.Common;

namespace FenvoRo.Searches
{
    [Serializable]
    public class ActivityType
    {
        public string ActivityID { get; set; }
        public string Activity { get; set; }
        public string ActivityDisplayName { get; set; }
        public string ShortDescription { get; set; }
        public string Fullname { get; set; }
        /// <summary>
        /// Both lists start empty, so new instances need no null check before adding.
        /// </summary>
        public List<UserTypes> UserTypes { get; set; } = new List<UserTypes>();
        public List<string> AccessGroups { get; set; } = new List<string>();
    }
}
