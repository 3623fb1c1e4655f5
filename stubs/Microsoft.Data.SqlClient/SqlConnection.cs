// Stands in for SQL Server: Microsoft.Data.SqlClient.SqlConnection, handing the work on to SQLite
// (Microsoft.Data.Sqlite with the system's libsqlite3). The connection string's Data Source names the SQLite file.
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection, ICloneable
    {
        private static readonly object InitLock = new object();
        private static bool initialized;
        private string connectionString = "";

        internal SqliteConnection Inner { get; private set; }
        internal SqlTransaction CurrentTransaction { get; set; }

        public SqlConnection() { }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                if (State != ConnectionState.Closed) throw new InvalidOperationException("The ConnectionString property cannot be changed while the connection is open.");
                connectionString = value ?? "";
            }
        }

        /// <summary>
        /// While closed this gives "main", where SQL Server's class gives the Initial Catalog of
        /// the connection string.
        /// </summary>
        public override string Database => Inner?.Database ?? "main";
        /// <summary>
        /// Gives the whole SQLite connection string built from the kept keywords, not only the
        /// server name that the real class gives.
        /// </summary>
        public override string DataSource => ToSqliteConnectionString(connectionString);
        /// <summary>
        /// While closed this gives "SQLite " with nothing after it, where the real class throws
        /// InvalidOperationException.
        /// </summary>
        public override string ServerVersion => "SQLite " + (Inner?.ServerVersion ?? "");
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            EnsureProvider();
            Inner = new SqliteConnection(ToSqliteConnectionString(connectionString));
            try
            {
                Inner.Open();
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, 53, ex);
            }
            TSqlFunctions.Register(Inner);
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (Inner == null) return;
            CurrentTransaction = null;
            Inner.Dispose();
            Inner = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            // SQL Server's class switches to the named database, but here every call throws.
            throw new NotSupportedException("ChangeDatabase is not supported by the SQLite stand-in.");
        }

        public new SqlTransaction BeginTransaction() => (SqlTransaction)BeginDbTransaction(IsolationLevel.Unspecified);

        public new SqlTransaction BeginTransaction(IsolationLevel iso) => (SqlTransaction)BeginDbTransaction(iso);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            // The isolation level is only recorded, and SQLite's transaction begins with its own
            // default. A second transaction also begins here without the InvalidOperationException
            // that the real class throws for parallel transactions.
            CurrentTransaction = new SqlTransaction(this, Inner.BeginTransaction(), isolationLevel);
            return CurrentTransaction;
        }

        public new SqlCommand CreateCommand() => new SqlCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        public object Clone() => new SqlConnection(connectionString);

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        /// <summary>Keeps the keywords SQLite knows (Data Source and its aliases, Mode, Cache); drops SQL Server's own.</summary>
        internal static string ToSqliteConnectionString(string value)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
            var target = new SqliteConnectionStringBuilder();
            foreach (string key in source.Keys)
            {
                var v = source[key]?.ToString();
                switch (key.ToLowerInvariant())
                {
                    case "data source":
                    case "datasource":
                    case "filename":
                    case "server":
                    case "attachdbfilename":
                        target.DataSource = v;
                        break;
                    case "mode":
                        target.Mode = (SqliteOpenMode)Enum.Parse(typeof(SqliteOpenMode), v, true);
                        break;
                    case "cache":
                        target.Cache = (SqliteCacheMode)Enum.Parse(typeof(SqliteCacheMode), v, true);
                        break;
                }
            }
            return target.ToString();
        }

        private static void EnsureProvider()
        {
            lock (InitLock)
            {
                if (initialized) return;
                LoadSystemSqliteOnCoreClr();
                SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
                initialized = true;
            }
        }

        // On .NET (Core) the name "sqlite3" is looked up as libsqlite3.so, which Debian's libsqlite3-0
        // does not ship; point it at libsqlite3.so.0. Mono maps the name in its own config.
        private static void LoadSystemSqliteOnCoreClr()
        {
            var nativeLibrary = Type.GetType("System.Runtime.InteropServices.NativeLibrary");
            var resolverType = Type.GetType("System.Runtime.InteropServices.DllImportResolver");
            if (nativeLibrary == null || resolverType == null) return;
            var setResolver = nativeLibrary.GetMethod("SetDllImportResolver");
            var resolver = Delegate.CreateDelegate(resolverType, typeof(SqlConnection).GetMethod(nameof(ResolveSqlite), BindingFlags.NonPublic | BindingFlags.Static));
            try
            {
                setResolver.Invoke(null, new object[] { typeof(SQLitePCL.SQLite3Provider_sqlite3).Assembly, resolver });
            }
            catch (TargetInvocationException)
            {
                // a resolver was set already
            }
        }

        private static IntPtr ResolveSqlite(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            if (libraryName != "sqlite3") return IntPtr.Zero;
            var nativeLibrary = Type.GetType("System.Runtime.InteropServices.NativeLibrary");
            var tryLoad = nativeLibrary.GetMethod("TryLoad", new[] { typeof(string), typeof(IntPtr).MakeByRefType() });
            foreach (var name in new[] { "libsqlite3.so.0", "libsqlite3.so", "libsqlite3.dylib", "sqlite3" })
            {
                var args = new object[] { name, IntPtr.Zero };
                if ((bool)tryLoad.Invoke(null, args)) return (IntPtr)args[1];
            }
            return IntPtr.Zero;
        }
    }

    public sealed class SqlTransaction : DbTransaction
    {
        private readonly SqlConnection connection;
        private readonly IsolationLevel isolationLevel;

        internal SqliteTransaction Inner { get; }

        internal SqlTransaction(SqlConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            Inner = inner;
            this.isolationLevel = isolationLevel;
        }

        public new SqlConnection Connection => connection;
        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel;

        public override void Commit()
        {
            Inner.Commit();
            connection.CurrentTransaction = null;
        }

        public override void Rollback()
        {
            Inner.Rollback();
            connection.CurrentTransaction = null;
        }
    }

    public sealed class SqlException : DbException
    {
        internal SqlException(string message, int number, Exception inner = null) : base(message, inner)
        {
            Number = number;
        }

        /// <summary>The SQL Server error number (SQLite's error code where no SQL Server number fits).</summary>
        public int Number { get; }
    }
}
