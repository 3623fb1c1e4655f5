/*
 * Holds four counts, one for each attendance category, for an absence overview chart.
 */
using System.Web;

namespace GuardianMVC.Models.Charts
{
    public class AbsenceOverview
    {
        public int Present { get; set; }
        public int Illiegal { get; set; }
        public int Legal { get; set; }
        public int Late { get; set; }
    }
}
