/*
 * Reads database values without failing on missing columns or nulls, and builds the date ranges
 * that reports offer, all measured from today's date through Now. Every interval property makes a
 * new ReportInterval each time it is read, so its dates follow the day of the call.
 * GetReportIntervals puts the fixed ranges in order, then adds the semester range, which
 * SchoolIntervals reads from the AbsenceSettings table on every call. The student methods fill
 * their ranges from two result tables and fall back to the Everything range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Data;
using ELDANOR.Data.Models.Common;
using ELDANOR.Data.Models.Absence;
using FenvoRo.My;
using FenvoRo.My.Resources;
using System.CodeDom;

namespace FenvoRo.Dallefen.Graphs
{
	/// <summary>
	/// Summary description for Extensions
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Checks every field name in turn, ignoring case; a reader with no fields gives false.
		/// </summary>
		public static Boolean ColumnExists(IDataReader reader,
	   string columnName)
		{
			for (int i = 0; i <= reader.FieldCount - 1; i++)
			{
				if (reader.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}
			return false;
		}

		public static DateTime GetFirstDayOfMonth(this DateTime d)
		{
			return new DateTime(d.Year, d.Month, 1);
		}
		public static DateTime GetLastDayOfMonth(this DateTime d)
		{
			return new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));
		}

		/// <summary>
		/// A missing column gives null, while a database null becomes an empty string through
		/// Convert.ToString.
		/// </summary>
		public static string SafeGetNumber(this Microsoft.Data.SqlClient.SqlDataReader reader, string fieldName)
		{
			if(!ColumnExists(reader, fieldName)){
				return null;
			}
			return Convert.ToString(reader.GetValue(reader.GetOrdinal(fieldName)));
		}

		public static double SafeGetNumber(this DataRow row, string fieldName)
		{
			if(!row.Table.Columns.Contains(fieldName)){
				return 0;
			}
			// Both a missing column and a null value give 0, so the caller cannot tell them apart
			// from a real zero.
			return Convert.ToDouble(row.IsNull(fieldName) ? 0 : row[fieldName]);
		}

		public static string SafeGetString(this Microsoft.Data.SqlClient.SqlDataReader reader, string fieldName)
		{
			if(!ColumnExists(reader, fieldName)){
				return null;
			}
			// A missing column gives null, but a database null gives an empty string through the
			// index overload.
			return reader.SafeGetString(reader.GetOrdinal(fieldName));
		}

		public static string SafeGetString(this DataRow row, string fieldName)
		{
			if(!row.Table.Columns.Contains(fieldName)){
				return null;
			}
			// A missing column gives null; a null cell passes a null object to Convert.ToString,
			// which returns an empty string.
			return Convert.ToString(row.IsNull(fieldName) ? null : row[fieldName]);
		}

        public static string SafeGetString(this DataRow row, int colIndex)
        {
            // Indexes below 0 or at least Columns.Count give null; for example, with 3 columns,
            // index 3 gives null.
            if (colIndex < 0 || row.Table.Columns.Count - 1 < colIndex)
            {
                return null;
            }
            return row.IsNull(colIndex) ? null : Convert.ToString(row[colIndex]);
        }

        public static string SafeGetString(this Microsoft.Data.SqlClient.SqlDataReader reader, int colIndex)
		{
			// GetString needs a string column; a column of another type makes it throw.
			return (!reader.IsDBNull(colIndex) ? reader.GetString(colIndex) : string.Empty);
		}
	}

	public partial class ReportIntervalGenerator
	{
		public static ReportInterval Everything
		{
			get
			{
				return new ReportInterval
				{
					Type = ReportIntervalEnum.Everything,
					FromDate = new DateTime(2010, 1, 1),
					ToDate = Now.Date
				};
			}
		}

		public static List<ReportInterval> GenericIntervals
		{
			// The list order is the order callers get: Everything, ThisMonth, LastMonth,
			// Last8Weeks.
			get { return new List<ReportInterval>(4) { Everything, ThisMonth, LastMonth, Last8Weeks }; }
		}

		public static ReportInterval Last30Days
		{
			get
			{
				var interval = new ReportInterval()
				{
					Type = ReportIntervalEnum.Last30Days,
					FromDate = Now.AddDays(-30).Date,
					ToDate = Now.Date
				};
				return interval;
			}
		}

		public static ReportInterval Last7Days
		{
			get
			{
				var interval = new ReportInterval()
				{
					Type = ReportIntervalEnum.Last7Days,
					FromDate = Now.AddDays(-7).Date,
					ToDate = Now.Date
				};
				return interval;
			}
		}

		public static ReportInterval Last8Weeks
		{
			get
			{
				DateTime now = Now.Date;
				// offset counts days since Monday (Monday 0, Sunday 6), and offsetSaturday is 6
				// minus that, so the end date is the Sunday that closes the current
				// Monday-to-Sunday week. Example: Wednesday gives offset 2 and moves 4 days
				// forward to Sunday; Sunday moves 0 days.
				int offset = (((int)now.DayOfWeek + 6) % 7);
				int offsetSaturday = (7 - offset) - 1;
				now = Now.AddDays(offsetSaturday);
				
				DateTime lastSaturday = now.Date;

				ReportInterval interval = new ReportInterval();
				interval.Type = ReportIntervalEnum.Last8Weeks;
					
				// Going back 55 days from that Sunday reaches a Monday, which gives eight full
				// weeks of 56 days, both ends included.
				interval.FromDate = lastSaturday.AddDays(-55).Date;
				interval.ToDate = lastSaturday;

				return interval;
			}
		}

		public static ReportInterval LastMonth
		{
			get
			{
				// AddMonths(-1) clamps the day, so 31 March becomes February, and the range is
				// then 1 February to the last day of February.
				var interval = new ReportInterval()
				{
					Type = ReportIntervalEnum.LastMonth,
					FromDate = Now.AddMonths(-1).GetFirstDayOfMonth().Date,
					ToDate = Now.AddMonths(-1).GetLastDayOfMonth().Date
				};
				return interval;
			}
		}

		public static List<ReportInterval> SchoolIntervals
		{
			get
			{
				DateTime semesterStart;
				// The query has no ORDER BY, so with several filled rows it does not fix which
				// SemesterStart is used. With no rows, an empty list comes back, and
				// GetReportIntervals adds nothing.
				var recordSet = SqlUtils.ReadSqlDataset("select top 1 SemesterStart from AbsenceSettings where SemesterStart is not null", null);
				if (recordSet.Tables[0].Rows.Count > 0)
				{
					semesterStart = Convert.ToDateTime(recordSet.Tables[0].Rows[0]["SemesterStart"]);
				}
				else
				{
					return new List<ReportInterval>();
				}

				return new List<ReportInterval>(1) { CurrentSemester(semesterStart) };
			}
		}
		public static ReportInterval ThisMonth
		{
			get { return new ReportInterval() { Type = ReportIntervalEnum.ThisMonth, FromDate = Now.GetFirstDayOfMonth().Date, ToDate = Now.GetLastDayOfMonth().Date }; }
		}

		private static DateTime Now
		{
			get { return DateTime.Today; }
		}

		/// <summary>
		/// FromDate is kept exactly as given, with no trimming to the date, while ToDate is today
		/// at midnight.
		/// </summary>
		public static ReportInterval CurrentSemester(DateTime semesterStart)
		{
			return new ReportInterval()
			{
				Type = ReportIntervalEnum.CurrentSemester,
				FromDate = semesterStart,
				ToDate = Now
			};
		}



		public static List<ReportInterval> GetReportIntervals()
		{
			var reportIntervalList = new List<ReportInterval>()
			{
				Last7Days,
				Last30Days,
				ThisMonth,
				LastMonth,
				Last8Weeks,
				Everything,
			};

			// School intervals come last, after the six fixed ones, and this call queries the
			// database.
			reportIntervalList.AddRange(SchoolIntervals);
			return reportIntervalList;
		}

		[Obsolete("Is not used")]
		public static ReportInterval Education(DateTime educationStartDate,DateTime educationEndDate)
		{
			return new ReportInterval()
			{
				Type = ReportIntervalEnum.Education,
				FromDate = educationStartDate,
				ToDate = educationEndDate
			};
		}

		[Obsolete("Is not used")]
		public static ReportInterval SchoolPeriod(DateTime startDate,DateTime endStart)
		{
			return new ReportInterval()
			{
				Type = ReportIntervalEnum.SchoolPeriod,
				FromDate = startDate,
				ToDate = endStart
			};
		}

		[Obsolete("Is not used")]
		public static List<ReportInterval> StudentIntervals(string student)
		{
			// The query must return two tables: education dates in the first and school period
			// dates in the second. The second table must exist even when it is empty.
			var parameters =  new List<Microsoft.Data.SqlClient.SqlParameter>() {
			        new Microsoft.Data.SqlClient.SqlParameter("searchObject", student),
			    };
			//init with the generic values
			DateTime educationStartDate = Everything.FromDate;
			DateTime educationEndDate = Everything.ToDate;

			DataSet recordSet = SqlUtils.ReadSqlDataset(Resources.StudentDates, parameters);
			if (recordSet.Tables[0].Rows.Count > 0)
			{
				var firstRow= recordSet.Tables[0].Rows[0];
				educationStartDate = Convert.ToDateTime(firstRow["current_education_startdate"]);
				educationEndDate = Convert.ToDateTime(firstRow["current_education_enddate"]);
			}


			// Each range falls back to the Everything dates by itself when its table has no rows.
			DateTime schoolperiodStartDate = Everything.FromDate;
			DateTime schoolperiodEndDate = Everything.ToDate;

			if (recordSet.Tables[1].Rows.Count > 0)
			{
				var firstRow= recordSet.Tables[1].Rows[0];
				schoolperiodStartDate = Convert.ToDateTime(firstRow["current_schoolperiod_startdate"]);
				schoolperiodEndDate = Convert.ToDateTime(firstRow["current_schoolperiod_enddate"]);
			}

			return new List<ReportInterval>(2) {
				Education(educationStartDate, educationEndDate),
				SchoolPeriod(schoolperiodStartDate, schoolperiodEndDate)
			};
		}

		[Obsolete("Is not used")]
		public static List<ReportInterval> GetStudentReportIntervals(string student)
		{
			// The student ranges are appended after the full general list, semester included.
			var reportIntervalList = GetReportIntervals();
			reportIntervalList.AddRange(StudentIntervals(student));
			return reportIntervalList;
		}
	}


}
