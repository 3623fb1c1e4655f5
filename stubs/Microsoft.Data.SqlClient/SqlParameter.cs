// Stands in for SQL Server: Microsoft.Data.SqlClient.SqlParameter and SqlParameterCollection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlParameter : DbParameter
    {
        private SqlDbType? sqlDbType;
        private string parameterName = "";

        public SqlParameter() { }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType)
        {
            Size = size;
        }

        public SqlDbType SqlDbType
        {
            // An unset type reads as NVarChar whatever Value holds, where the real class infers it
            // from Value, such as Int for an int.
            get => sqlDbType ?? SqlDbType.NVarChar;
            set => sqlDbType = value;
        }

        public override DbType DbType
        {
            // Types not listed give String, where the real class gives their own DbType, such as
            // Int16 for SmallInt or Binary for VarBinary.
            get => SqlDbType switch
            {
                SqlDbType.Bit => DbType.Boolean,
                SqlDbType.Int => DbType.Int32,
                SqlDbType.BigInt => DbType.Int64,
                SqlDbType.DateTime or SqlDbType.SmallDateTime => DbType.DateTime,
                SqlDbType.DateTime2 => DbType.DateTime2,
                SqlDbType.Date => DbType.Date,
                SqlDbType.Decimal or SqlDbType.Money => DbType.Decimal,
                SqlDbType.Float => DbType.Double,
                SqlDbType.UniqueIdentifier => DbType.Guid,
                _ => DbType.String
            };
            // Int16 and Byte become Int, Single becomes Float and AnsiString becomes NVarChar,
            // where the real class picks SmallInt, TinyInt, Real and VarChar.
            set => SqlDbType = value switch
            {
                DbType.Boolean => SqlDbType.Bit,
                DbType.Int32 or DbType.Int16 or DbType.Byte => SqlDbType.Int,
                DbType.Int64 => SqlDbType.BigInt,
                DbType.DateTime => SqlDbType.DateTime,
                DbType.DateTime2 => SqlDbType.DateTime2,
                DbType.Date => SqlDbType.Date,
                DbType.DateTimeOffset => SqlDbType.DateTimeOffset,
                DbType.Decimal or DbType.Currency => SqlDbType.Decimal,
                DbType.Double or DbType.Single => SqlDbType.Float,
                DbType.Guid => SqlDbType.UniqueIdentifier,
                DbType.Binary => SqlDbType.VarBinary,
                _ => SqlDbType.NVarChar
            };
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get => parameterName;
            set => parameterName = value ?? "";
        }

        public override int Size { get; set; }
        /// <summary>The table type of a table-valued parameter (its value is a DataTable).</summary>
        public string TypeName { get; set; } = "";
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            sqlDbType = null;
        }

        /// <summary>The name as T-SQL writes it, with its @.</summary>
        internal string SqlName => parameterName.StartsWith("@") ? parameterName : "@" + parameterName;

        /// <summary>The value as SQLite stores it for the declared SQL Server type.</summary>
        internal object StorageValue()
        {
            var v = Value;
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is Enum) v = Convert.ToInt64(v);
            if (sqlDbType == null) return TSqlValues.ToStorage(v);
            switch (SqlDbType)
            {
                case SqlDbType.Bit:
                    return v is string s ? (bool.Parse(s) ? 1L : 0L) : (Convert.ToBoolean(v) ? 1L : 0L);
                case SqlDbType.Int:
                case SqlDbType.BigInt:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                    return Convert.ToInt64(v);
                case SqlDbType.DateTime:
                case SqlDbType.DateTime2:
                case SqlDbType.SmallDateTime:
                case SqlDbType.Date:
                    return TSqlValues.ToStorage(TSqlValues.ToDateTime(v));
                default:
                    return TSqlValues.ToStorage(v);
            }
        }
    }

    public sealed class SqlParameterCollection : DbParameterCollection
    {
        private readonly List<SqlParameter> items = new List<SqlParameter>();

        public override int Count => items.Count;
        public override object SyncRoot => ((ICollection)items).SyncRoot;

        public new SqlParameter this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public new SqlParameter this[string parameterName]
        {
            // A name not in the collection gives index -1 and so ArgumentOutOfRangeException,
            // where the real class throws IndexOutOfRangeException.
            get => items[IndexOf(parameterName)];
            set => items[IndexOf(parameterName)] = value;
        }

        public SqlParameter Add(SqlParameter value)
        {
            // A null or an already added parameter is stored as given, where the real class throws
            // ArgumentNullException or ArgumentException.
            items.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            items.Add((SqlParameter)value);
            return items.Count - 1;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, sqlDbType));

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) => Add(new SqlParameter(parameterName, sqlDbType, size));

        public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));

        public override void AddRange(Array values)
        {
            foreach (var v in values) Add(v);
        }

        public void AddRange(SqlParameter[] values) => items.AddRange(values);

        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains(value as SqlParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => this[parameterName];
        public override int IndexOf(object value) => items.IndexOf(value as SqlParameter);

        public override int IndexOf(string parameterName)
        {
            var name = parameterName.StartsWith("@") ? parameterName : "@" + parameterName;
            return items.FindIndex(p => string.Equals(p.SqlName, name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) => items.Insert(index, (SqlParameter)value);
        public override void Remove(object value) => items.Remove((SqlParameter)value);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
        protected override void SetParameter(int index, DbParameter value) => items[index] = (SqlParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (SqlParameter)value;

        internal IEnumerable<SqlParameter> Items => items.AsEnumerable();
    }
}
