/*
 * One day's absence figures: minute totals, a double percentage and illegal, late and legal
 * counts. Nothing is computed here.
 */
using System;
using System.Web;

namespace FenvoRo.Dallefen.Graphs.Tendency
{
    public class AbsenceDay
    {
        public int AbsenceMinutes { get; set; }
        public double AbsencePercent { get; set; }
        public DateTime Day { get; set; }
        public int Illegal { get; set; }
        public int Late { get; set; }
        public int Legal { get; set; }
        public int Minutes { get; set; }
    }
}
