/*
 * Serves the attendance export's SQL texts as static properties, each read anew on access from the
 * embedded resource FenvoRo.My.Resources.ExportData.<name>.sql.
 */
using System.IO;

namespace FenvoRo.My.Resources
{
    // The attendance export's SQL texts, embedded from My/Resources/ExportData/<name>.sql.
    internal partial class Resources
    {
        /// <summary>
        /// The property name has the letter æ, which the resource name spells as ae, so the name is
        /// given as a literal instead of through nameof.
        /// </summary>
        internal static string LærDanskExport => ExportDataSql("LaerDanskExport");
        internal static string SelectExportedFiles => ExportDataSql(nameof(SelectExportedFiles));
        internal static string GetInstitutes => ExportDataSql(nameof(GetInstitutes));
        internal static string ExportedFiles => ExportDataSql(nameof(ExportedFiles));

        private static string ExportDataSql(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FenvoRo.My.Resources.ExportData." + name + ".sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
