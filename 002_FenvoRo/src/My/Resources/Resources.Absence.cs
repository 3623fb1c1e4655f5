using System.IO;

namespace FenvoRo.My.Resources
{
    // The absence statistics' SQL texts, embedded from My/Resources/Absence/<name>.sql.
    internal partial class Resources
    {
        internal static string ActivityCourse => AbsenceSql(nameof(ActivityCourse));
        internal static string StudentDates => AbsenceSql(nameof(StudentDates));

        private static string AbsenceSql(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FenvoRo.My.Resources.Absence." + name + ".sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
