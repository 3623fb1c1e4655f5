/*
 * Helpers for the student absence views. Most Generate methods build the same parameters: a search
 * value, sometimes activeOnly, a start date, and an end date widened to the last millisecond of
 * its day. They run a SQL text from the resources and map the first result table into models. The
 * AbsenceData queries share Generate and RowToItem, while course, protocol and contact queries
 * have their own mappers. CreateMonitored writes a monitoring setting over its own connection, and
 * DeleteWatch removes one by the student and watcher ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using Microsoft.Data.SqlClient;
using System.Reflection;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Students;
using PropertyInfo = System.Reflection.PropertyInfo;

namespace FenvoRo.Dallefen.Graphs.StudentAbsence
{
  public class StudentAbsenceGenerator
  {
    /// <summary>
    /// Each property of the anonymous object becomes a parameter named "@" plus the property name.
    /// Property names such as Lagal or enddate must therefore match the names in the
    /// CreateMonitored SQL text exactly, and renaming one breaks the binding.
    /// </summary>
    public static void CreateMonitored(int sli_id, int sli_id_student, DateTime? endDate, string Reason, bool WantEmails, bool WantSMS, bool TooLate, bool Lagal, bool illegal, bool isAbsenceLimit, int absenceLimit, DateTime absenceLimitFrom, DateTime absenceLimitTo)
    {
      var setting = new
      {
        sli_id,
        sli_id_student,
        Reason,
        TooLate,
        Lagal,
        illegal,
        enddate = !endDate.HasValue ? DateTime.MaxValue : endDate,
        WantEmails,
        WantSMS,
        isAbsenceLimit,
        absenceLimit,
        absenceLimitFrom,
        absenceLimitTo
      };
      var sql = FenvoRo.My.Resources.Resources.CreateMonitored;
      // The connection comes from userManagement and is closed in the finally block whether or not
      // the command throws.
      var conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
      try
      {
        var cmd = new SqlCommand(sql, conn);
        foreach (PropertyInfo property in setting.GetType().GetProperties())
        {
          var value = property.GetValue(setting);
          // The SQL type is derived from the property's CLR type by ConvertTypeToSQLType, and the
          // value is read by reflection from the same property.
          var parameter = new SqlParameter("@" + property.Name, Global_asax.userManagement.ConvertTypeToSQLType(property.PropertyType)) { Value = value };
          cmd.Parameters.Add(parameter);
        }
        // The affected row count is not used.
        cmd.ExecuteNonQuery();
      }
      finally
      {
        conn.Close();
      }
    }

    /// <summary>
    /// Returns contact details rather than absence figures, mapped by RowToStudentInfo.
    /// </summary>
    public static StudentInfo[] GenerateActivityClassStudents(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };

      return SqlUtils.ReadSqlDataset(FenvoRo.My.Resources.Resources.ActivityClassStudents, parameters).Tables[0]
          .Rows.Cast<DataRow>().Select(row =>RowToStudentInfo(row)).ToArray();
    }

    public static List<ProtocolRow> GenerateActivityProtocol(string searchObject, DateTime startDate, DateTime endDate)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };

      // ReadToModel takes RowToProtocolRow as the row mapper, so this method returns a List rather
      // than an array.
      return SqlUtils.ReadToModel(FenvoRo.My.Resources.Resources.ActivityProtocol, parameters, RowToProtocolRow);
    }

    public static AbsenceData[] GenerateActivityStudents(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.ActivityStudents, parameters);
    }

    /// <summary>
    /// Same parameters as GenerateActivityStudents; only the SQL text differs.
    /// </summary>
    public static AbsenceData[] GenerateActivityStudentsAll(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.ActivityStudentsAll, parameters);
    }

    /// <summary>
    /// Unlike most queries here, no activeOnly parameter is sent.
    /// </summary>
    public static AbsenceData[] GenerateContactTeacher(string searchObject, DateTime startDate, DateTime endDate)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.ContactTeacherAbsence, parameters);
    }

    /// <summary>
    /// The course is passed under the parameter name searchObject, which the SQL text expects
    /// instead of a course name.
    /// </summary>
    public static AbsenceData[] GenerateCourseStudents(string course, DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", course),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.CourseStudents, parameters);
    }

    /// <summary>
    /// The owner goes in as searchObject, like the teacher in GenerateTeacherStudents.
    /// </summary>
    public static AbsenceData[] GenerateMonitoredStudents(string owner,DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", owner),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.MonitoredStudents, parameters);
    }

    public static CourseInfo[] GenerateStudentCourseFuture(string searchObject, DateTime startDate, DateTime endDate)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", searchObject),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };

      return SqlUtils.ReadSqlDataset(FenvoRo.My.Resources.Resources.StudentCourseFuture, parameters).Tables[0]
          .Rows.Cast<DataRow>().Select(row => RowToCourseInfo(row)).ToArray();
    }

    public static AbsenceData[] GenerateTeacherStudents(string teacher, DateTime startDate, DateTime endDate, bool activeOnly)
    {
      var parameters = new List<SqlParameter>()
      {
        new SqlParameter("searchObject", teacher),
        new SqlParameter("activeOnly", activeOnly),
        new SqlParameter("startDate", startDate),
        new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) }
      };
      return Generate(FenvoRo.My.Resources.Resources.TeacherStudents, parameters);
    }

    /// <summary>
    /// Returns whatever ExecuteSql returns, typed as object.
    /// </summary>
    internal static object DeleteWatch(int sli_id, int sli_id_student)
    {
      List<SqlParameter> parameters = new List<SqlParameter>()
            {
                new SqlParameter("sli_id", sli_id),
                new SqlParameter("sli_id_student", sli_id_student)
            };
      return SqlUtils.ExecuteSql(FenvoRo.My.Resources.Resources.DeleteMonitored, parameters);
    }

    /// <summary>
    /// Only the first result table is read; any further tables from the SQL are ignored.
    /// </summary>
    private static AbsenceData[] Generate(string sql, List<SqlParameter> parameters)
    {
      return SqlUtils.ReadSqlDataset(sql, parameters).Tables[0]
          .Rows.Cast<DataRow>().Select(row => RowToItem(row)).ToArray();
    }
    /// <summary>
    /// Every column is read through the SafeGet extensions, and numbers are cast to int.
    /// </summary>
    private static CourseInfo RowToCourseInfo(DataRow row)
    {
      return new CourseInfo()
      {
        course = row.SafeGetString("course"),
        description = row.SafeGetString("description"),
        courselevel = row.SafeGetString("courselevel"),
        totalMinutes = (int)row.SafeGetNumber("totalMinutes"),
        late = (int)row.SafeGetNumber("late"),
        legal = (int)row.SafeGetNumber("legal"),
        illegal = (int)row.SafeGetNumber("illegal"),
        present = (int)row.SafeGetNumber("present"),
      };
    }

    private static AbsenceData RowToItem(DataRow row)
    {
      var hasNotes = false;
      // The hasNotes column is optional; when the result set lacks it the flag stays false. The
      // other columns are read without such a check.
      if (row.Table.Columns.Contains("hasNotes"))
      {
        hasNotes = Convert.ToBoolean(row["hasNotes"]);
      }
      return new AbsenceData()
      {
        Illegal = Convert.ToInt32(row["Illegal"]),
        Late = Convert.ToInt32(row["Late"]),
        Legal = Convert.ToInt32(row["Legal"]),
        Present = Convert.ToInt32(row["Present"]),
        login = row.SafeGetString("login"),
        name = row.SafeGetString("name"),
        SLI_ID = Convert.ToInt32(row["SLI_ID"]),
        TotalMinutes = Convert.ToInt32(row["TotalMinutes"]),
        Trend = (int)row.SafeGetNumber("trend"),
        IsActive = Convert.ToBoolean(row.SafeGetNumber("SLI_Student_Active")),
        reason = row.SafeGetString("reason"),
        hasNotes = hasNotes,
        ActiveOnActivity = Convert.ToBoolean( row.SafeGetNumber("ActiveOnActivity"))
      };
    }

    private static ProtocolRow RowToProtocolRow(DataRow row)
    {
      return new ProtocolRow()
      {
        id = Convert.ToString(row["SLI_ID"]),
        year = Convert.ToInt32( row["year"]),
        weekNumber = Convert.ToInt32(row["WeekNumber"]),
        startDate = Convert.ToDateTime(row["StartDate"]),
        lessonNumber = Convert.ToInt32( row["LessonNumber"]),
        status = (ELDANOR.Common.Absence.AbsenceCodes)row["Status"],
        studentname = Convert.ToString(row["studentname"]),
        cpr = Convert.ToString(row["cpr"]),
        login = Convert.ToString(row["login"])
      };
    }
    private static StudentInfo RowToStudentInfo(DataRow row)
    {
      var info = new StudentInfo();
      info.GivenName = Convert.ToString(row["GivenName"]);
      info.SurName = Convert.ToString(row["SurName"]);
      info.StudieNr = Convert.ToString(row["StudieNr"]);
      // The birthday is kept as text in whatever form Convert.ToString gives it.
      info.BirthDay = Convert.ToString(row["BirthDay"]);
      // Builds ready-to-render HTML, encoding each part so that characters such as < in the data
      // are not read as markup. With Sted it reads "Adresse<br/>Sted<br/>PostNummer, City"; with
      // an empty Sted that line is left out.
      info.Adresse = WebUtility.HtmlEncode(row["Adresse"].ToString()) + ((row["Sted"].ToString().Length > 0) ? "<br/>" + WebUtility.HtmlEncode(row["Sted"].ToString()) : "") + "<br/>" + WebUtility.HtmlEncode(row["PostNummer"].ToString()) + ", " + WebUtility.HtmlEncode(row["City"].ToString());
      info.PhoneNumber = Convert.ToString(row["PhoneNumber"]);
      info.PrivateMail = Convert.ToString(row["PrivateMail"]);
      return info;
    }
  }
}
