// Stands in for SQL Server: Microsoft.Data.SqlClient.SqlCommand, SqlDataReader and SqlDataAdapter.
// The T-SQL batch runs on SQLite (see TSqlBatch); the rows come back with SQL Server's CLR types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand, ICloneable
    {
        private SqlConnection connection;
        private string commandText = "";

        public SqlCommand() { }

        public SqlCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public SqlCommand(string cmdText, SqlConnection connection) : this(cmdText)
        {
            Connection = connection;
        }

        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction) : this(cmdText, connection)
        {
            Transaction = transaction;
        }

        public override string CommandText
        {
            get => commandText;
            set => commandText = value ?? "";
        }

        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlConnection Connection
        {
            get => connection;
            set => connection = value;
        }

        protected override DbConnection DbConnection
        {
            get => connection;
            set => connection = (SqlConnection)value;
        }

        public new SqlParameterCollection Parameters { get; } = new SqlParameterCollection();
        protected override DbParameterCollection DbParameterCollection => Parameters;

        public new SqlTransaction Transaction { get; set; }

        protected override DbTransaction DbTransaction
        {
            get => Transaction;
            set => Transaction = (SqlTransaction)value;
        }

        /// <summary>
        /// Cancel and Prepare do nothing here and CommandTimeout is never enforced, whereas
        /// SqlClient asks the server to stop the command, prepares it on the server and throws
        /// SqlException when the timeout runs out.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        public new SqlParameter CreateParameter() => new SqlParameter();
        protected override DbParameter CreateDbParameter() => CreateParameter();

        private TSqlBatch Run()
        {
            if (connection == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
            var sql = commandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                // A stored procedure is kept by its part's schema as its T-SQL body in the table StoredProcedures (Name, Body);
                // the body runs as a batch with the command's parameters.
                var lookup = new TSqlBatch(connection.Inner, connection.CurrentTransaction?.Inner, new[] { new SqlParameter("@Name", commandText) });
                try
                {
                    lookup.Run("SELECT Body FROM StoredProcedures WHERE Name = @Name");
                }
                catch (SqlException) { }
                if (lookup.Results.Count == 0 || lookup.Results[0].Rows.Count == 0)
                {
                    throw new SqlException($"Could not find stored procedure '{commandText}'.", 2812);
                }
                sql = (string)lookup.Results[0].Rows[0][0];
            }
            // The whole batch runs and every result set is held in memory before a method returns,
            // whereas SqlClient streams rows from the server as the reader advances.
            var batch = new TSqlBatch(connection.Inner, connection.CurrentTransaction?.Inner, Parameters.Items);
            batch.Run(sql);
            return batch;
        }

        public override int ExecuteNonQuery() => Run().RecordsAffected;

        public override object ExecuteScalar()
        {
            var batch = Run();
            if (batch.Results.Count == 0 || batch.Results[0].Rows.Count == 0) return null;
            return batch.Results[0].Rows[0][0];
        }

        public new SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            var batch = Run();
            return new SqlDataReader(batch.Results, batch.RecordsAffected, (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        public new Task<SqlDataReader> ExecuteReaderAsync() => ExecuteReaderAsync(CancellationToken.None);

        /// <summary>
        /// Runs synchronously on the caller's thread and ignores the token, unlike SqlClient, which
        /// runs the command asynchronously and can cancel it; a failure still comes back through
        /// the returned task.
        /// </summary>
        public new Task<SqlDataReader> ExecuteReaderAsync(CancellationToken cancellationToken)
        {
            try
            {
                return Task.FromResult(ExecuteReader());
            }
            catch (Exception ex)
            {
                var tcs = new TaskCompletionSource<SqlDataReader>();
                tcs.SetException(ex);
                return tcs.Task;
            }
        }

        public object Clone()
        {
            var clone = new SqlCommand(commandText, connection, Transaction) { CommandType = CommandType, CommandTimeout = CommandTimeout };
            // Only name, value, SqlDbType, Direction and Size are copied for each parameter,
            // whereas SqlClient clones every parameter with all its settings.
            foreach (SqlParameter p in Parameters) clone.Parameters.Add(new SqlParameter(p.ParameterName, p.Value) { SqlDbType = p.SqlDbType, Direction = p.Direction, Size = p.Size });
            return clone;
        }
    }

    public sealed class SqlDataReader : DbDataReader
    {
        private readonly List<ResultSet> results;
        private readonly int recordsAffected;
        private readonly SqlConnection closeWith;
        private int resultIndex;
        private int rowIndex = -1;
        private bool closed;

        internal SqlDataReader(List<ResultSet> results, int recordsAffected, SqlConnection closeWith)
        {
            this.results = results;
            this.recordsAffected = recordsAffected;
            this.closeWith = closeWith;
        }

        private ResultSet Current => resultIndex < results.Count ? results[resultIndex] : null;

        private object[] Row
        {
            get
            {
                if (Current == null || rowIndex < 0 || rowIndex >= Current.Rows.Count) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
                return Current.Rows[rowIndex];
            }
        }

        public override int Depth => 0;
        public override int FieldCount => Current?.Names.Length ?? 0;
        public override bool HasRows => Current != null && Current.Rows.Count > 0;
        public override bool IsClosed => closed;
        public override int RecordsAffected => recordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read()
        {
            if (Current == null) return false;
            rowIndex++;
            return rowIndex < Current.Rows.Count;
        }

        public override bool NextResult()
        {
            if (resultIndex >= results.Count) return false;
            resultIndex++;
            rowIndex = -1;
            return resultIndex < results.Count;
        }

        public override void Close()
        {
            closed = true;
            closeWith?.Close();
        }

        public override string GetName(int ordinal) => Current.Names[ordinal];

        public override int GetOrdinal(string name)
        {
            var names = Current?.Names ?? new string[0];
            var i = Array.FindIndex(names, n => n == name);
            if (i < 0) i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override Type GetFieldType(int ordinal) => Current.Types[ordinal];
        /// <summary>
        /// Gives the CLR type name such as Int32, whereas SqlClient gives the SQL Server type name
        /// such as int.
        /// </summary>
        public override string GetDataTypeName(int ordinal) => GetFieldType(ordinal).Name;
        public override object GetValue(int ordinal) => Row[ordinal];

        public override int GetValues(object[] values)
        {
            var n = Math.Min(values.Length, FieldCount);
            Array.Copy(Row, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal) => Row[ordinal] is DBNull;
        /// <summary>
        /// On a DBNull value these casts throw InvalidCastException here, whereas SqlClient throws
        /// SqlNullValueException.
        /// </summary>
        public override bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);
        public override byte GetByte(int ordinal) => (byte)GetValue(ordinal);
        /// <summary>
        /// This stub returns the string's first character, whereas SqlClient's reader does not
        /// support GetChar and throws NotSupportedException.
        /// </summary>
        public override char GetChar(int ordinal) => GetString(ordinal)[0];
        public override DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);
        public override decimal GetDecimal(int ordinal) => (decimal)GetValue(ordinal);
        public override double GetDouble(int ordinal) => (double)GetValue(ordinal);
        public override float GetFloat(int ordinal) => (float)GetValue(ordinal);
        public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);
        public override short GetInt16(int ordinal) => (short)GetValue(ordinal);
        public override int GetInt32(int ordinal) => (int)GetValue(ordinal);
        public override long GetInt64(int ordinal) => (long)GetValue(ordinal);
        public override string GetString(int ordinal) => (string)GetValue(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])GetValue(ordinal);
            if (buffer == null) return data.Length;
            var n = (int)Math.Min(length, data.Length - dataOffset);
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var data = GetString(ordinal).ToCharArray();
            if (buffer == null) return data.Length;
            var n = (int)Math.Min(length, data.Length - dataOffset);
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }

    public sealed class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter() { }

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        public SqlDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new SqlCommand(selectCommandText, new SqlConnection(selectConnectionString));
        }

        public new SqlCommand SelectCommand
        {
            get => (SqlCommand)base.SelectCommand;
            set => base.SelectCommand = value;
        }

        public new SqlCommand InsertCommand
        {
            get => (SqlCommand)base.InsertCommand;
            set => base.InsertCommand = value;
        }

        public new SqlCommand UpdateCommand
        {
            get => (SqlCommand)base.UpdateCommand;
            set => base.UpdateCommand = value;
        }

        public new SqlCommand DeleteCommand
        {
            get => (SqlCommand)base.DeleteCommand;
            set => base.DeleteCommand = value;
        }
    }
}
