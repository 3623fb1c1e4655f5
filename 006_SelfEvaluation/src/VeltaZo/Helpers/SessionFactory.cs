/*
 * Builds one process-wide NHibernate session factory for a SQLite database on first use. The
 * configuration is loaded from a binary file in the bin folder when that file is newer than the
 * main assembly, and otherwise built with Fluent NHibernate, given the audit listener for inserts
 * and updates, and saved to that file. The connection string and a few settings are then applied,
 * the factory is built, and tables are created if the database has none. Instance is the only way
 * in and holds a lock so construction runs once.
 */
namespace SelfEvaluation.Helpers;

using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public sealed class SessionFactory
{
    private static SessionFactory instance = null;
    private static readonly object padlock = new object();
    private const string serializedConfigurationName = "configuration.serialized";

    private ISessionFactory factory = null;

    private SessionFactory()
    {
        this.factory = CreateSessionFactory();
    }

    public static ISessionFactory Instance
    {
        get
        {
            // Every read takes the lock, so a second thread waits until the first finishes
            // building and then gets the same factory; if building throws, instance stays null and
            // the next read tries again.
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new SessionFactory();
                }
                return instance.factory;
            }
        }
    }

    private static ISessionFactory CreateSessionFactory()
    {
        var configuration = LoadConfigurationFromFile();
        var connectionString = ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString;
        var schema = ConfigurationManager.AppSettings["Schema"];

        // Null means there is no valid cached file, so the mappings in this assembly are scanned
        // and the result is cached for the next start.
        if (configuration == null)
        {
            var dbProvider = SQLiteConfiguration.Standard.Driver<SqliteDriver>().ConnectionString(c => c.FromConnectionStringWithKey("SelfEvalDb")).DefaultSchema(schema);

            configuration = Fluently
                .Configure()
                .Database(dbProvider)
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<SessionFactory>())
                .ExposeConfiguration(c => c.EventListeners.PreUpdateEventListeners = new NHibernate.Event.IPreUpdateEventListener[]{new AuditEventListener() })
                .ExposeConfiguration(c => c.EventListeners.PreInsertEventListeners = new NHibernate.Event.IPreInsertEventListener[]{new AuditEventListener() })
                .BuildConfiguration();

            SaveConfigurationToFile(configuration);
        }

        // override the connection sting (not by default included in the serialization)
        configuration.SetProperty("connection.connection_string", connectionString);

        // for DEBUGGING TEST PURPOSES ONLY
        configuration.SetProperty("show_sql", "true");

        // SQLite's provider lists no reserved words
        configuration.SetProperty("hbm2ddl.keywords", "none");

        var sessionFactory = configuration.BuildSessionFactory();

        // a new database file gets the tables the mappings name
        using (var session = sessionFactory.OpenSession())
        {
            if (session.CreateSQLQuery("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'").UniqueResult<long>() == 0)
            {
                // Creation runs only when the database holds zero tables; the export executes the
                // DDL on this session's connection without echoing it.
                new NHibernate.Tool.hbm2ddl.SchemaExport(configuration).Execute(false, true, false, session.Connection, null);
            }
        }

        return sessionFactory;
    }

    private static bool IsConfigurationFileValid
    {
        get
        {
            var serializedConfigurationFile = new FileInfo(Path.Combine(EnvironmentHelper.BinFolderPath(), serializedConfigurationName));
            var mainAssemblyFile = new FileInfo(EnvironmentHelper.MainAssemblyPath());

            // Rebuilding the assembly gives it a newer write time than the cached file, which then
            // counts as stale and is rebuilt.
            return serializedConfigurationFile.Exists && (serializedConfigurationFile.LastWriteTime > mainAssemblyFile.LastWriteTime);
        }
    }

    private static void SaveConfigurationToFile(Configuration configuration)
    {
        var filePath = Path.Combine(EnvironmentHelper.BinFolderPath(), serializedConfigurationName);

        // FileMode.Create replaces any older cache file.
        using (var fileStream = System.IO.File.Open(filePath, FileMode.Create))
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(fileStream, configuration);
        }
    }

    private static Configuration LoadConfigurationFromFile()
    {
        if(!IsConfigurationFileValid)
            return null;

        var filePath = Path.Combine(EnvironmentHelper.BinFolderPath(), serializedConfigurationName);

        using (var fileStream = System.IO.File.OpenRead(filePath))
        {
            var formatter = new BinaryFormatter();
            // A file that deserializes to something other than a Configuration gives null, which
            // leads to a fresh build.
            return formatter.Deserialize(fileStream) as Configuration;
        }
    }
}
