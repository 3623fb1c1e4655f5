using System;
using System.Data;

namespace UserManagement
{
    // The absence statistics' helpers of the UMS routines.
    public partial class UserManagement
    {
        /// <summary>The SQL Server type of a parameter for a value of the CLR type (a nullable type as its underlying type).</summary>
        public SqlDbType ConvertTypeToSQLType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool)) return SqlDbType.Bit;
            if (type == typeof(int)) return SqlDbType.Int;
            if (type == typeof(long)) return SqlDbType.BigInt;
            if (type == typeof(DateTime)) return SqlDbType.DateTime;
            if (type == typeof(decimal)) return SqlDbType.Decimal;
            if (type == typeof(double)) return SqlDbType.Float;
            if (type == typeof(Guid)) return SqlDbType.UniqueIdentifier;
            return SqlDbType.NVarChar;
        }
    }
}
