// Stands in for SQL Server: the T-SQL built-in functions that SQLite lacks, registered on each connection.
using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    internal static class TSqlFunctions
    {
        internal static void Register(SqliteConnection c)
        {
            c.CreateFunction("GETDATE", () => TSqlValues.ToStorage(DateTime.Now), false);
            c.CreateFunction("SYSDATETIME", () => TSqlValues.ToStorage(DateTime.Now), false);
            // OBJECT_ID('tempdb..#name'), OBJECT_ID('dbo.Table'): the object's name, as the stand-in lists tables by name
            c.CreateFunction("OBJECT_ID", (object name) => IsNull(name) ? DBNull.Value : (object)System.Text.RegularExpressions.Regex.Replace((string)name, @"^.*\.", ""), true);
            c.CreateFunction("GETUTCDATE", () => TSqlValues.ToStorage(DateTime.UtcNow), false);
            c.CreateFunction("SYSDATETIMEOFFSET", () => TSqlValues.ToStorage(DateTimeOffset.Now), false);
            c.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            c.CreateFunction("LEN", (object s) => IsNull(s) ? (object)DBNull.Value : (long)Convert.ToString(s, CultureInfo.InvariantCulture).TrimEnd(' ').Length, true);
            c.CreateFunction("DATEADD", (object part, object n, object d) => IsNull(n) || IsNull(d) ? DBNull.Value : TSqlValues.ToStorage(DateAdd((string)part, Convert.ToInt32(n, CultureInfo.InvariantCulture), TSqlValues.ToDateTime(d))), true);
            c.CreateFunction("DATEDIFF", (object part, object a, object b) => IsNull(a) || IsNull(b) ? (object)DBNull.Value : DateDiff((string)part, TSqlValues.ToDateTime(a), TSqlValues.ToDateTime(b)), true);
            c.CreateFunction("DATEPART", (object part, object d) => IsNull(d) ? (object)DBNull.Value : DatePart((string)part, TSqlValues.ToDateTime(d)), true);
            c.CreateFunction("TSQL_LEFT", (object s, object n) => IsNull(s) || IsNull(n) ? (object)DBNull.Value : Left(Convert.ToString(s, CultureInfo.InvariantCulture), Convert.ToInt32(n, CultureInfo.InvariantCulture)), true);
            c.CreateFunction("TSQL_RIGHT", (object s, object n) => IsNull(s) || IsNull(n) ? (object)DBNull.Value : Right(Convert.ToString(s, CultureInfo.InvariantCulture), Convert.ToInt32(n, CultureInfo.InvariantCulture)), true);
            c.CreateFunction("FORMAT", (object v, object format) => IsNull(v) || IsNull(format) ? (object)DBNull.Value : Format(v, (string)format, CultureInfo.CurrentCulture), true);
            c.CreateFunction("FORMAT", (object v, object format, object culture) => IsNull(v) || IsNull(format) ? (object)DBNull.Value : Format(v, (string)format, new CultureInfo((string)culture)), true);
            // OBJECT_ID here gives the text after the last dot for any name, so 'dbo.Missing'
            // gives 'Missing', where SQL Server gives NULL for an object that does not exist and
            // an integer id for one that does.
            c.CreateFunction("OBJECT_ID", (object name) => IsNull(name) ? (object)DBNull.Value : Convert.ToString(name, CultureInfo.InvariantCulture).Substring(Convert.ToString(name, CultureInfo.InvariantCulture).LastIndexOf('.') + 1), true);
            c.CreateFunction("TSQL_ADD", (object a, object b) => Add(a, b), true);
            // NCHAR(n): the character of the code n (SQLite's own CHAR(n) does the same)
            c.CreateFunction("NCHAR", (object n) => IsNull(n) ? (object)DBNull.Value : char.ConvertFromUtf32(Convert.ToInt32(n, CultureInfo.InvariantCulture)), true);
            c.CreateFunction("YEAR", (object d) => IsNull(d) ? (object)DBNull.Value : (long)TSqlValues.ToDateTime(d).Year, true);
            c.CreateFunction("MONTH", (object d) => IsNull(d) ? (object)DBNull.Value : (long)TSqlValues.ToDateTime(d).Month, true);
            c.CreateFunction("DAY", (object d) => IsNull(d) ? (object)DBNull.Value : (long)TSqlValues.ToDateTime(d).Day, true);
            c.CreateFunction("CONVERT", (object type, object v) => Convert_((string)type, v), true);
            c.CreateFunction("CONVERT", (object type, object v, object style) => ConvertWithStyle((string)type, v, style), true);
            c.CreateFunction("SWITCHOFFSET", (object v, object offset) => IsNull(v) ? DBNull.Value : TSqlValues.ToStorage(SwitchOffset(v, (string)offset)), true);
        }

        private static bool IsNull(object v) => v == null || v is DBNull;

        /// <summary>FORMAT(value, format[, culture]): a date or number written by the .NET format string, as SQL Server does.</summary>
        private static string Format(object v, string format, CultureInfo culture)
        {
            if (v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return date.ToString(format, culture);
            return v is IFormattable f ? f.ToString(format, culture) : Convert.ToString(v, culture);
        }

        private static object Add(object a, object b)
        {
            if (IsNull(a) || IsNull(b)) return DBNull.Value;
            if (a is string x && b is string y) return x + y;
            if ((a is long || a is string) && (b is long || b is string)) return Convert.ToInt64(a, CultureInfo.InvariantCulture) + Convert.ToInt64(b, CultureInfo.InvariantCulture);
            return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A negative length gives an empty string here, in LEFT and in RIGHT below, where SQL
        /// Server raises an invalid length error.
        /// </summary>
        private static string Left(string s, int n) => s.Substring(0, Math.Max(0, Math.Min(n, s.Length)));

        private static string Right(string s, int n) => s.Substring(s.Length - Math.Max(0, Math.Min(n, s.Length)));

        private static DateTime DateAdd(string part, int n, DateTime d)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return d.AddYears(n);
                case "quarter": case "qq": case "q": return d.AddMonths(3 * n);
                case "month": case "mm": case "m": return d.AddMonths(n);
                case "week": case "wk": case "ww": return d.AddDays(7 * n);
                case "hour": case "hh": return d.AddHours(n);
                case "minute": case "mi": case "n": return d.AddMinutes(n);
                case "second": case "ss": case "s": return d.AddSeconds(n);
                case "millisecond": case "ms": return d.AddMilliseconds(n);
                // Any other part, such as microsecond, nanosecond or a misspelled name, also adds
                // days here, where SQL Server adds those smaller units or raises an error for an
                // unknown part.
                default: return d.AddDays(n); // day, dd, d, dayofyear, dy, y, weekday, dw
            }
        }

        /// <summary>The number of boundaries of the part crossed between a and b, as DATEDIFF counts.</summary>
        private static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return b.Year - a.Year;
                case "quarter": case "qq": case "q": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": case "mm": case "m": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "week": case "wk": case "ww": return (long)Math.Floor((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7);
                case "hour": case "hh": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": case "mi": case "n": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": case "ss": case "s": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": case "ms": return (long)(Trunc(b, TimeSpan.TicksPerMillisecond) - Trunc(a, TimeSpan.TicksPerMillisecond)) / TimeSpan.TicksPerMillisecond;
                // Any part not matched above counts days, so microsecond, nanosecond or a
                // misspelled part gives a day count, where SQL Server counts those units or raises
                // an error.
                default: return (long)(b.Date - a.Date).TotalDays;
            }
        }

        private static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

        private static long DatePart(string part, DateTime d)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return d.Year;
                case "quarter": case "qq": case "q": return (d.Month - 1) / 3 + 1;
                case "month": case "mm": case "m": return d.Month;
                case "dayofyear": case "dy": case "y": return d.DayOfYear;
                // Sunday is always 1 here, and the week case below always starts weeks on Sunday,
                // as under SQL Server's default DATEFIRST 7; SET DATEFIRST changes neither here,
                // unlike in SQL Server.
                case "weekday": case "dw": return (int)d.DayOfWeek + 1;
                // week: weeks begin on Sunday, the one of 1 January is week 1; iso_week: weeks begin on Monday, week 1 holds the year's first Thursday
                case "week": case "wk": case "ww": return (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
                case "iso_week": case "isowk": case "isoww":
                    var thursday = d.Date.AddDays(3 - ((int)d.DayOfWeek + 6) % 7);
                    return (thursday.DayOfYear - 1) / 7 + 1;
                case "hour": case "hh": return d.Hour;
                case "minute": case "mi": case "n": return d.Minute;
                case "second": case "ss": case "s": return d.Second;
                case "millisecond": case "ms": return d.Millisecond;
                default: return d.Day;
            }
        }

        private static DateTimeOffset SwitchOffset(object v, string offset)
        {
            var source = v is string s ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) : new DateTimeOffset(TSqlValues.ToDateTime(v), TimeSpan.Zero);
            var sign = offset.StartsWith("-") ? -1 : 1;
            var span = TimeSpan.Parse(offset.TrimStart('+', '-'), CultureInfo.InvariantCulture);
            return source.ToOffset(sign < 0 ? span.Negate() : span);
        }

        /// <summary>
        /// CONVERT with one of SQL Server's date styles (101 mm/dd/yyyy, 103 dd/mm/yyyy, 104 dd.mm.yyyy, 105 dd-mm-yyyy,
        /// 112 yyyymmdd, 120 yyyy-mm-dd hh:mi:ss): text to a date reads the date it names, a date to text is written in the style.
        /// </summary>
        private static object ConvertWithStyle(string type, object v, object style)
        {
            // Only these six styles are read; any other style number, such as 23 or 126, gives
            // null and the value is converted as with no style, where SQL Server applies those
            // styles too.
            var format = IsNull(style) ? null : Convert.ToInt32(style, CultureInfo.InvariantCulture) switch
            {
                101 => "MM/dd/yyyy", 103 => "dd/MM/yyyy", 104 => "dd.MM.yyyy", 105 => "dd-MM-yyyy", 112 => "yyyyMMdd", 120 => "yyyy-MM-dd HH:mm:ss", _ => null
            };
            if (format == null || IsNull(v)) return Convert_(type, v);
            var target = TSqlValues.TypeOfDeclared(type.ToUpperInvariant());
            if (target == typeof(DateTime) && v is string s)
            {
                var day = format.Replace("dd", "d").Replace("MM", "M").Replace(" HH:mm:ss", "");
                // SQL Server also reads seconds written with three digits (hh:mi:sss) and milliseconds after a colon (hh:mi:ss:mmm)
                var formats = new[] { format, day, day + " H:mm:ss", day + " H:mm", day + " H:mm:0ss", day + " H:mm:ss:fff" };
                return DateTime.TryParseExact(s.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? Convert_(type, d) : Convert_(type, v);
            }
            if (target == typeof(string))
            {
                try
                {
                    return TSqlValues.ToDateTime(v).ToString(format, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    // text that names no date is converted as it is
                }
            }
            return Convert_(type, v);
        }

        private static object Convert_(string type, object v)
        {
            if (IsNull(v)) return DBNull.Value;
            var t = type.ToUpperInvariant();
            if (t == "DATETIMEOFFSET")
            {
                return TSqlValues.ToStorage(v is string s ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) : new DateTimeOffset(TSqlValues.ToDateTime(v), TimeSpan.Zero));
            }
            if (t == "DATE") return TSqlValues.ToStorage(TSqlValues.ToDateTime(v).Date);
            // a clock time is the time of day of a date; a clock time made a date is on 1900-01-01, as SQL Server converts them
            bool isClock = v is string c && c.Contains(":") && !c.Contains("-") && TimeSpan.TryParse(c, CultureInfo.InvariantCulture, out _);
            if (t == "TIME") return TSqlValues.ToStorage(isClock ? TimeSpan.Parse((string)v, CultureInfo.InvariantCulture) : TSqlValues.ToDateTime(v).TimeOfDay);
            if (isClock && TSqlValues.TypeOfDeclared(t) == typeof(DateTime)) return TSqlValues.ToStorage(new DateTime(1900, 1, 1) + TimeSpan.Parse((string)v, CultureInfo.InvariantCulture));
            var clr = TSqlValues.TypeOfDeclared(t);
            if (clr == null || clr == typeof(string))
            {
                return v is string ? v : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            return TSqlValues.ToStorage(TSqlValues.FromStorage(v, clr));
        }
    }
}
