using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using NHibernate.Driver;

namespace SelfEvaluation.Helpers
{
    /// <summary>
    /// NHibernate driver for SQLite through Microsoft.Data.Sqlite on the system's libsqlite3.
    /// The queries written for SQL Server name the schema ([priraria].Users) and call ISNULL:
    /// the schema prefix is dropped (SQLite keeps every table in one file) and ISNULL is registered.
    /// </summary>
    public class SqliteDriver : ReflectionBasedDriver
    {
        private static readonly Regex SchemaPrefix = new Regex(@"\[priraria\]\.|\bpriraria\.", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        static SqliteDriver()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
        }

        public SqliteDriver()
            : base("Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite.SqliteConnection", "Microsoft.Data.Sqlite.SqliteCommand")
        {
        }

        public override bool UseNamedPrefixInSql => true;
        public override bool UseNamedPrefixInParameter => true;
        public override string NamedPrefix => "@";
        public override bool SupportsMultipleOpenReaders => false;
        public override bool SupportsMultipleQueries => true;
        public override bool SupportsNullEnlistment => false;
        public override bool HasDelayedDistributedTransactionCompletion => true;

        public override DbConnection CreateConnection()
        {
            var connection = (SqliteConnection)base.CreateConnection();
            connection.StateChange += (sender, e) =>
            {
                if (e.CurrentState == ConnectionState.Open)
                {
                    connection.CreateFunction("ISNULL", (object value, object replacement) => value ?? replacement);
                }
            };
            return connection;
        }

        protected override void OnBeforePrepare(DbCommand command)
        {
            base.OnBeforePrepare(command);
            command.CommandText = SchemaPrefix.Replace(command.CommandText, string.Empty);
        }
    }
}
