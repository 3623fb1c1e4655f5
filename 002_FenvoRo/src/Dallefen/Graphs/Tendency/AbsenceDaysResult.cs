/*
 * Groups a day-by-day absence series with future, past and trend summaries. The four parts are
 * separate objects that stay null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace FenvoRo.Dallefen.Graphs.Tendency
{
    public class AbsenceDaysResult
    {
        public IEnumerable<AbsenceDay> Events { get; set; }
        public FutureInfo Future { get; set; }
        public PastInfo Past { get; set; }
        public TrendInfo Trend { get; set; }
    }

    public class FutureInfo
    {
        /// <summary>
        /// Nullable, so a missing end date stays distinct from any real DateTime.
        /// </summary>
        public DateTime? FutureEndDate { get; set; }
        public int LessonCount { get; set; }
        public int Minutes { get; set; }
    }

    public class PastInfo
    {
        public int AbsenceMinutes { get; set; }
        public int Minutes { get; set; }
    }

    public class TrendInfo
    {
        public double Trend { get; set; }
    }
}
