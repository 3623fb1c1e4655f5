/*
 * Data holder for one chart counter entry: a count, elapsed seconds, a run start time and a date
 * kept as a string, each exposed through a property over a private field with no extra logic.
 */
using System;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;

namespace FenvoRo.MicroChartWebservices
{
    public class Counters
    {
        private int countField;

        private int ElapsedSecondsField;

        private System.DateTime RunStartField;

        private string stat_dateField;

        public int count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        public int ElapsedSeconds
        {
            get
            {
                return this.ElapsedSecondsField;
            }
            set
            {
                this.ElapsedSecondsField = value;
            }
        }

        public System.DateTime RunStart
        {
            get
            {
                return this.RunStartField;
            }
            set
            {
                this.RunStartField = value;
            }
        }

        /// <summary>
        /// The date is kept as a string, so its format is whatever the code that fills it writes;
        /// nothing here parses or checks it.
        /// </summary>
        public string stat_date
        {
            get
            {
                return this.stat_dateField;
            }
            set
            {
                this.stat_dateField = value;
            }
        }
    }
}
