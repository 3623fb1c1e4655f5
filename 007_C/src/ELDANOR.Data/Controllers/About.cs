using System.Data.Common;
using ELDANOR.Data.Models;

namespace ELDANOR.Data.Controllers
{
    /// <summary>The versions the app's about page shows: of this library, of the database (DatabaseVersion) and of the UMS site.</summary>
    public static class About
    {
        public static string GetVersion() => typeof(About).Assembly.GetName().Version.ToString();

        public static string GetBuildVersion(DbConnection connection)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select Top 1 Version From DatabaseVersion Order By ID Desc";
            return command.ExecuteScalar()?.ToString() ?? "";
        }

        public static AboutItem GetAboutItem(DbConnection connection, string umsVersion, string licenseList) => new AboutItem
        {
            UmsVersion = umsVersion,
            DatabaseVersion = GetBuildVersion(connection),
            ServiceVersion = GetVersion(),
            Licenses = licenseList
        };
    }
}
