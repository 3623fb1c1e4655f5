using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>The hour column of the web timetable's day, week and schema views (made by GenerateTimeHolder_Background).</summary>
        public static string TimeTableHolder_Background = "";

        /// <summary>Makes the hour column: one cell per hour of the day, labelled with its start time.</summary>
        public static void GenerateTimeHolder_Background()
        {
            if (TimeTableHolder_Background != "")
            {
                return;
            }
            StringBuilder sbText = new StringBuilder();
            for (int hour = 0; hour <= 23; hour++)
            {
                sbText.Append("<div class='timeHolder_Hour'>" + hour.ToString("00") + ":00</div>");
                sbText.Append("\r\n");
            }
            TimeTableHolder_Background = sbText.ToString();
        }
    }
}
