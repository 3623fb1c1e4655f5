/*
 * Lists a student's courses. It selects the distinct activity rows of the Students table for the
 * given login, leaves out empty activities, and sorts them by start date and then by activity.
 * Dates are converted leniently, so they may come back as null.
 */
using System;
using System.Collections.Generic;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers
{
    public static class Userinfo
    {
        /// <summary>The activities (courses) the user is enrolled in, by start date.</summary>
        public static List<UserinfoCourse> GetUserCourses(SqlConnection connection, string userName)
        {
            var courses = new List<UserinfoCourse>();
            var command = new SqlCommand(@"
Select Distinct Aktivitet, IsNull(ActivityDescription, '') As Description, Aktiviteter_StartDato, Aktiviteter_SlutDato
From Students
Where (Studienr = @UserName) And (IsNull(Aktivitet, '') <> '')
Order By Aktiviteter_StartDato, Aktivitet", connection);
            // A null user name becomes an empty string. A null Value would leave the parameter
            // unset, and the query would fail.
            command.Parameters.AddWithValue("UserName", userName ?? "");
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    courses.Add(new UserinfoCourse
                    {
                        Activity = Convert.ToString(reader["Aktivitet"]),
                        Description = Convert.ToString(reader["Description"]),
                        StartDate = ToDate(reader["Aktiviteter_StartDato"]),
                        EndDate = ToDate(reader["Aktiviteter_SlutDato"])
                    });
                }
            }
            return courses;
        }

        /// <summary>
        /// A DateTime passes through unchanged. Any other value is turned into text and parsed with
        /// the current culture. DBNull or unparsable text gives null.
        /// </summary>
        private static DateTime? ToDate(object value) =>
            value is DateTime date ? date : DateTime.TryParse(Convert.ToString(value), out date) ? date : (DateTime?)null;
    }
}
