/*
 * Reads a user's lessons with homework through the timetable library, using an SQL criteria
 * string, and writes homework through Timetable.SaveAddonInfo under the HomeWork key. Reading and
 * writing share no state.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace ELDANOR.Data.Controllers
{
    /// <summary>The homework the site keeps for lessons (TimeTableBlocks_AddonInfo.HomeWork).</summary>
    public static class Homework
    {
        /// <summary>The user's lessons from today on that have homework: a student's own lessons, a teacher's lessons.</summary>
        public static Task<List<TimetableItem>> GetHomework(DbConnection conn, string username, List<UserTypes> userTypes, TimeTableDLL.TimeTableDLL timeTableDll, LanguageTypes language)
        {
            // A user who has both the Employee and the Student type is treated as an employee:
            // teacher table, teacher object type and an employee record.
            bool employee = userTypes.Contains(UserTypes.Employee);
            string persons = employee ? "SkemaBrikker_Teachers" : "SkemaBrikker_Students";
            // The date is written as dd-MM-yyyy and read back with CONVERT style 105, which
            // expects the same day-month-year order. The criteria therefore keeps only lessons
            // starting today or later.
            var options = new TimeTableDLL.ControlOptions
            {
                Language = language,
                ObjectType = employee ? ObjectTypes.Teacher : ObjectTypes.StudentGroup,
                SQLCriteria = $"{persons}.CPR IN (SELECT TOP 1 cpr FROM Students WHERE Students.UserTypes_ID = {(int)(employee ? UserTypes.Employee : UserTypes.Student)} AND STUDIENR = '{username.Replace("'", "''")}')"
                    + $" AND SkemaBrikkerNewEntries.RealStartDate >= CONVERT(Date, '{DateTime.Today:dd-MM-yyyy}', 105)"
            };
            // The library call runs synchronously; the filtered list is wrapped in an already
            // completed task.
            return Task.FromResult(timeTableDll.TimeTable(options).Where(x => !string.IsNullOrEmpty(x.UmsHomework)).ToList());
        }

        /// <summary>Saves the lesson's homework from the item's UmsHomework.</summary>
        public static Task UpdateHomework(DbConnection conn, TimetableItem item) =>
            Timetable.SaveAddonInfo(conn, item.AdminServerId, item.TimetableId, "HomeWork", item.UmsHomework);

        /// <summary>
        /// Saves null as the HomeWork value, through the same call that UpdateHomework makes with
        /// text.
        /// </summary>
        public static Task DeleteHomework(DbConnection conn, int adminServerId, string timetableId) =>
            Timetable.SaveAddonInfo(conn, adminServerId, timetableId, "HomeWork", null);
    }
}
