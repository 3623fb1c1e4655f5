using System;

namespace ELDANOR.Common.Absence
{
	public static class CuttoffDayCalculator
	{
		/// <summary>
		/// This method calculates the days back for the cutoff month day.
		/// It will calculate how many whole months back there is affice the cutoff day,
		/// but the final result will also include the remaining days from today and back.
		/// </summary>
		public static int CalculateDaysBackBasedOnCutoffMonthDay(int cutoffMonthDay)
		{
			DateTime cutoffDate = CalculateCutoffDateBasedOnMonthDay(cutoffMonthDay);

			return (DateTime.Now.Date - cutoffDate.Date).Days;
		}

		/// <summary>
		/// This method calculates the cutoff date for the cutoff month day.
		/// It will calculate how many whole months back there is affice the cutoff day,
		/// and return the full date.
		/// </summary>
		public static DateTime CalculateCutoffDateBasedOnMonthDay(int cutoffMonthDay)
		{
			DateTime currentDate = DateTime.Now;

			int day = currentDate.Day;
			int daysInMonth = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);
			int dayUsedAsCutoff = Math.Min(cutoffMonthDay, daysInMonth);

			// Make sure the day is on the first day of the month
			if (day >= dayUsedAsCutoff)
			{
				return new DateTime(currentDate.Year, currentDate.Month, 1);
			}
			else
			{
				// Make sure the day is on the first day of the month
				// i.e. 2024-02-05 should return 2024-01-01
				// i.e. 2024-09-26 should return 2024-08-01
				DateTime previousMonthDate = currentDate.AddMonths(-1);
				return new DateTime(previousMonthDate.Year, previousMonthDate.Month, 1);
			}
		}
	}
}
