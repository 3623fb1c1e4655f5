// Stands in for SQL Server: the CLR types SQL Server hands back, by the column's declared type.
using System;
using System.Globalization;

namespace Microsoft.Data.SqlClient
{
    internal static class TSqlValues
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        /// <summary>The CLR type SQL Server returns for a declared column type; null when SQLite reports no declared type.</summary>
        internal static Type TypeOfDeclared(string declared)
        {
            switch ((declared ?? "").ToUpperInvariant())
            {
                case "BIT": return typeof(bool);
                case "INT": case "INTEGER": return typeof(int);
                case "BIGINT": return typeof(long);
                case "SMALLINT": return typeof(short);
                case "TINYINT": return typeof(byte);
                case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return typeof(decimal);
                case "FLOAT": return typeof(double);
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATE": return typeof(DateTime);
                case "DATETIMEOFFSET": return typeof(DateTimeOffset);
                case "TIME": return typeof(TimeSpan);
                case "UNIQUEIDENTIFIER": return typeof(Guid);
                case "CHAR": case "NCHAR": case "VARCHAR": case "NVARCHAR": case "NTEXT": case "XML": case "SYSNAME": return typeof(string);
                case "BINARY": case "VARBINARY": case "IMAGE": case "TIMESTAMP": case "ROWVERSION": return typeof(byte[]);
                // Any other declared type, such as REAL, TEXT or SQL_VARIANT, gives null here, so
                // its values pass through FromUndeclared; SqlClient would give float, string and
                // object for these.
                default: return null;
            }
        }

        internal static object FromStorage(object value, Type type)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (type == null) return FromUndeclared(value);
            if (type == typeof(bool)) return ToBool(value);
            if (type == typeof(int)) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (type == typeof(long)) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (type == typeof(short)) return Convert.ToInt16(value, CultureInfo.InvariantCulture);
            if (type == typeof(byte)) return Convert.ToByte(value, CultureInfo.InvariantCulture);
            if (type == typeof(decimal)) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (type == typeof(double)) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return ToDateTime(value);
            if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (type == typeof(Guid)) return value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString());
            if (type == typeof(string)) return value is byte[] bytes ? System.Text.Encoding.UTF8.GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>An expression's value: integers as int where they fit (SQL Server's int), the rest as stored.</summary>
        internal static object FromUndeclared(object value)
        {
            if (value is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return value;
        }

        internal static bool IsBoolText(object value) =>
            value is string s && (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase));

        internal static bool ToBool(object value)
        {
            if (value is string s) return s == "1" || (s != "0" && bool.Parse(s));
            return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        internal static DateTime ToDateTime(object value)
        {
            if (value is DateTime d) return d;
            if (value is DateTimeOffset o) return o.DateTime;
            if (value is string s)
            {
                // the clock time as written; an offset, if any, is dropped as SQL Server does converting to datetime
                return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal).DateTime;
            }
            if (value is long || value is int || value is double)
            {
                // SQL Server reads a number as days since 1900-01-01
                return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>What SQLite stores for a CLR value: dates as sortable text, GUIDs as text, flags as 0/1.</summary>
        internal static object ToStorage(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DBNull _: return value;
                case bool b: return b ? 1L : 0L;
                // Every DateTime keeps all seven fraction digits, whatever the declared column
                // type; SQL Server rounds datetime to steps of about 3 ms and smalldatetime to the
                // minute.
                case DateTime d: return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                case DateTimeOffset o: return o.ToString(DateFormat + "zzz", CultureInfo.InvariantCulture);
                case Guid g: return g.ToString().ToUpperInvariant();
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                // Stored as a double, a decimal keeps only about 15 to 17 significant digits; SQL
                // Server's decimal holds up to 38.
                case decimal m: return (double)m;
                case TimeSpan t: return t.ToString("c", CultureInfo.InvariantCulture);
                case char c: return c.ToString();
                default: return value;
            }
        }
    }
}
