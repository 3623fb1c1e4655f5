using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ELDANOR.Data.Controllers
{
    public static class Helper
    {
        /// <summary>
        /// The text of an SQL file embedded in this assembly, named by the end of its resource name
        /// ("Absence.GetAbsenceSettings.sql" or "Resources.Sql.News.GetNewsFeed.sql").
        /// </summary>
        public static string LoadResourceAsString(string name)
        {
            var assembly = typeof(Helper).Assembly;
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase) || n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                throw new FileNotFoundException("Embedded SQL resource not found: " + name);
            }
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
