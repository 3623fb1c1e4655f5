/*
 * Serves the Apple School Manager SQL texts as static string properties. Each one is read anew on
 * every access from the resource FenvoRo.My.Resources.AppleSchool.<property name>.sql, with no
 * placeholder replaced.
 */
using System.IO;

namespace FenvoRo.My.Resources
{
    // The Apple School Manager SQL texts, embedded from My/Resources/AppleSchool/<name>.sql.
    internal partial class Resources
    {
        internal static string AddActivityForAppleSchool => AppleSchoolSql(nameof(AddActivityForAppleSchool));
        internal static string DeleteAppleSchoolActivity => AppleSchoolSql(nameof(DeleteAppleSchoolActivity));
        internal static string GetTeacherActivitiesForAppleSchool => AppleSchoolSql(nameof(GetTeacherActivitiesForAppleSchool));
        internal static string GetActivitiesForAppleSchool => AppleSchoolSql(nameof(GetActivitiesForAppleSchool));

        private static string AppleSchoolSql(string name)
        {
            // A name that is not embedded gives a null stream, on which the StreamReader
            // constructor throws ArgumentNullException.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FenvoRo.My.Resources.AppleSchool." + name + ".sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
