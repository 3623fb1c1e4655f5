/*
 * Reads a student's grades from the Grades table into GradeItem objects, and turns the site's
 * grade column setting into a list for the grade view. GetGrades runs one parameterised query on
 * the caller's open connection. GetSettings splits the comma-separated setting, trims each name
 * and drops blanks, so " Grade, ECTS,,Comment" gives Grade, ECTS and Comment. A null setting gives
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace ELDANOR.Data.Controllers
{
    public static class Grades
    {
        /// <summary>
        /// The student's grades from the administrative system (table Grades), newest first; the texts are the system's own,
        /// so the language asked for changes nothing here.
        /// </summary>
        public static List<GradeItem> GetGrades(DbConnection connection, string userName, LanguageTypes languageID)
        {
            var grades = new List<GradeItem>();
            var command = connection.CreateCommand();
            // Newest first by DueDate; rows with equal DueDate come back in whatever order the
            // database returns them.
            command.CommandText = @"
Select DueDate, EducationDescription, CourseDescription, CourseLevel, GradeValue, EvaluationFormDescription, EvaluationFormShortDescription, Comment, ECTS
From Grades
Where
(UserName = @UserName)
Order By DueDate Desc";
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@UserName";
            parameter.Value = userName;
            command.Parameters.Add(parameter);
            // Text columns go through Convert.ToString, so a NULL becomes an empty string. DueDate
            // is converted directly, and a NULL there makes Convert.ToDateTime throw.
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    grades.Add(new GradeItem
                    {
                        DueDate = Convert.ToDateTime(reader["DueDate"]),
                        EducationDescription = Convert.ToString(reader["EducationDescription"]),
                        CourseDescription = Convert.ToString(reader["CourseDescription"]),
                        CourseLevel = Convert.ToString(reader["CourseLevel"]),
                        GradeValue = Convert.ToString(reader["GradeValue"]),
                        EvaluationFormDescription = Convert.ToString(reader["EvaluationFormDescription"]),
                        EvaluationFormShortDescription = Convert.ToString(reader["EvaluationFormShortDescription"]),
                        Comment = Convert.ToString(reader["Comment"]),
                        ECTS = Convert.ToString(reader["ECTS"])
                    });
                }
            }
            return grades;
        }

        /// <summary>The site's grade columns (comma separated) and default view for the user's grade list.</summary>
        public static GradeSettings GetSettings(DbConnection connection, string username, string gradeColumns, string gradeView) => new GradeSettings
        {
            Columns = (gradeColumns ?? "").Split(',').Select(x => x.Trim()).Where(x => x != "").ToList(),
            DefaultView = gradeView
        };
    }
}
