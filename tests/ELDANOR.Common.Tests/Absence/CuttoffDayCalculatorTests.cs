/*
 * Tests how many days back CuttoffDayCalculator counts from today for a cutoff day of the month
 * on, before or after today's day.
 */
using System;
using ELDANOR.Common.Absence;
using Xunit;

namespace ELDANOR.Common.Tests.Absence
{
    public class CuttoffDayCalculatorTests
    {
        [Fact]
        public void CutoffDayOnOrBeforeTodayCountsBackToTheFirstOfThisMonth()
        {
            DateTime today = DateTime.Now.Date;

            Assert.Equal(today.Day - 1, CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay(today.Day));
            Assert.Equal(today.Day - 1, CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay(1));
        }

        [Fact]
        public void CutoffDayAfterTodayCountsBackToTheFirstOfLastMonth()
        {
            DateTime today = DateTime.Now.Date;
            bool lastDayOfMonth = today.Day == DateTime.DaysInMonth(today.Year, today.Month);
            DateTime firstOfMonth = new DateTime(today.Year, today.Month, 1);
            // On a month's last day, today.Day + 1 is no day of this month, so the start stays the
            // first of this month; otherwise, on the 15th after a 28-day month for example, the
            // count is 28 + 14 = 42 days.
            DateTime expected = lastDayOfMonth ? firstOfMonth : firstOfMonth.AddMonths(-1);

            Assert.Equal((today - expected).Days, CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay(today.Day + 1));
        }
    }
}
