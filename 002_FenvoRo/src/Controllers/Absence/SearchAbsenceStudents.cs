/*
 * Holds data for an activity search: an Activity string plus a list of label/value string pairs.
 * Both classes are internal, so only this assembly can use them.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Helper;
using FenvoRo.Dallefen.Graphs.Api;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using Utilities;

namespace FenvoRo.Controllers.Absence
{
    class ActivityTypeSearch
    {
        public string Activity { get; set; }
        /// <summary>
        /// Starts null, since nothing here creates the list, so callers must assign it before
        /// adding items.
        /// </summary>
        public List<ActivityTypeSearchItem> ActivityTypes { get; set; }
    }

    class ActivityTypeSearchItem
    {
        public string label { get; set; }
        public string value { get; set; }
    }
}
