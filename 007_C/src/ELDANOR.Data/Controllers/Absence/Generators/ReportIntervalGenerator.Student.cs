using System.Data.Common;
using System.Threading.Tasks;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static partial class ReportIntervalGenerator
    {
        /// <summary>The period a student's absence is counted over: his absence settings' interval, else everything.</summary>
        public static ReportInterval GetStudentInterval(DbConnection conn, string username)
        {
            var settings = Task.Run(() => Settings.GetAbsenceSettings(conn, username)).GetAwaiter().GetResult();
            return settings?.ReportInterval ?? Everything;
        }
    }
}
