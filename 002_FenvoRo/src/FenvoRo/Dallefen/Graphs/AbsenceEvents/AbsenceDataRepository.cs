/*
 * Reads today's sick-student count from the first row of a SQL query's first result table.
 */
namespace FenvoRo.Dallefen.Graphs.AbsenceEvents
{
    public class RegisteredAbsenceGenerator
    {
        public static int TodaysSick()
        {
            var dataset = SqlUtils.ReadSqlDataset(My.Resources.Resources.SchoolTodaysSick, null);
            return (int)dataset.Tables[0].Rows[0]["sickstudents"];

        }

    }
}
