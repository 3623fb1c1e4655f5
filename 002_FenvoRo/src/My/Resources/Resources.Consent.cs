/*
 * Serves the consent module's SQL texts as static string properties. Each get passes its own name
 * to ConsentSql, which reads the embedded resource FenvoRo.My.Resources.Consent.<name>.sql to its
 * end. The text is read again on each access and returned as written, with no placeholder
 * replaced.
 */
using System.IO;

namespace FenvoRo.My.Resources
{
    // The consent module's SQL texts, embedded from My/Resources/Consent/<name>.sql.
    internal partial class Resources
    {
        /// <summary>
        /// The resource name comes from nameof, so renaming a property makes it look for another
        /// .sql file; ConsentTemplates reads Consent.ConsentTemplates.sql.
        /// </summary>
        internal static string ConsentTemplates => ConsentSql(nameof(ConsentTemplates));
        internal static string ConsentStudentsList => ConsentSql(nameof(ConsentStudentsList));
        internal static string ConsentTemplateQuestions => ConsentSql(nameof(ConsentTemplateQuestions));
        internal static string ConsentMasterQuestions => ConsentSql(nameof(ConsentMasterQuestions));
        internal static string ConsentMarkQuestionDeleted => ConsentSql(nameof(ConsentMarkQuestionDeleted));
        internal static string ConsentTemplateQuestionsAddUpdate => ConsentSql(nameof(ConsentTemplateQuestionsAddUpdate));
        internal static string ConsentLanguageTextAddUpdate => ConsentSql(nameof(ConsentLanguageTextAddUpdate));
        internal static string ConsentMarkOptionsDeleted => ConsentSql(nameof(ConsentMarkOptionsDeleted));
        internal static string ConsentTemplateOptionAddUpdate => ConsentSql(nameof(ConsentTemplateOptionAddUpdate));
        internal static string ConsentLanguages => ConsentSql(nameof(ConsentLanguages));
        internal static string ConsentStudentTemplateQuestions => ConsentSql(nameof(ConsentStudentTemplateQuestions));
        internal static string ConsentMarkStudentOptionsDeleted => ConsentSql(nameof(ConsentMarkStudentOptionsDeleted));
        internal static string ConsentSaveStudentOption => ConsentSql(nameof(ConsentSaveStudentOption));

        private static string ConsentSql(string name)
        {
            // A missing resource gives a null stream, and the StreamReader constructor then throws
            // ArgumentNullException on first access.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FenvoRo.My.Resources.Consent." + name + ".sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
