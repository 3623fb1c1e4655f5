/*
 * A serializable container for dashboard state: display settings, per-job status rows and job log
 * result sets. The nested JobServiceStatus is a plain data class describing how one job or service
 * is shown. The outer class keeps a list of these next to two DataSets, a string list for micro
 * charts and two lookup tables of extra jobs and services. Nothing here fills or reads the values,
 * and every collection starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FenvoRo
{
    [Serializable]
    public class UMSDashboardObject
    {
        /// <summary>
        /// Default values are 30 and 4; both are plain public fields that callers can overwrite.
        /// </summary>
        public int DaysBack = 30;
        public int MicroChartCount = 4;
        /// <summary>
        /// The nested type needs its own [Serializable] because serializing the outer object also
        /// walks the list of JobServiceStatus items.
        /// </summary>
        [Serializable]
        public class JobServiceStatus
        {
            private string cssClassField;

            private string DisplayTimeField;

            private string IconField;

            private bool isServiceField;

            private int OrderField;

            private string ProgramNameField;

            private string ToolTipField;
            public string cssClass
            {
                get
                {
                    return cssClassField;
                }
                set
                {
                    cssClassField = value;
                }
            }
            public string DisplayTime
            {
                get
                {
                    return DisplayTimeField;
                }
                set
                {
                    DisplayTimeField = value;
                }
            }
            public string Icon
            {
                get
                {
                    return IconField;
                }
                set
                {
                    IconField = value;
                }
            }
            public bool IsService
            {
                get
                {
                    return isServiceField;
                }
                set
                {
                    isServiceField = value;
                }
            }
            public int Order
            {
                get
                {
                    return OrderField;
                }
                set
                {
                    OrderField = value;
                }
            }
            public string ProgramName
            {
                get
                {
                    return ProgramNameField;
                }
                set
                {
                    ProgramNameField = value;
                }
            }
            public string ToolTip
            {
                get
                {
                    return ToolTipField;
                }
                set
                {
                    ToolTipField = value;
                }
            }
        }

        public List<JobServiceStatus> JobServiceStatus_DataList = new List<JobServiceStatus>();

        /// <summary>
        /// DataSet is itself serializable, which keeps the outer object serializable with these
        /// fields.
        /// </summary>
        public DataSet JoblogLastRun_Dataset = new DataSet();
        public DataSet Joblog_Last24H_Dataset = new DataSet();
        public List<string> MicroChartList = new List<string>();

        /// <summary>
        /// Keys compare with invariant culture, ignoring case, so "Backup" and "BACKUP" name the
        /// same entry and adding both with Add throws.
        /// </summary>
        public Dictionary<string, bool> ExtraCheckJobs = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
        public Dictionary<string, bool> ExtraCheckServices = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
    }
}
