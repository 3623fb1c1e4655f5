using System.Resources;

namespace ConsentModule.Localization
{
    /// <summary>
    /// The texts shared by the pages (LanguageStrings.resx); read through IStringLocalizer&lt;LanguageStrings&gt;,
    /// and by the validation attributes through the static properties.
    /// </summary>
    public class LanguageStrings
    {
        private static readonly ResourceManager resourceManager = new("ConsentModule.Localization.LanguageStrings", typeof(LanguageStrings).Assembly);

        public static string missingentry => resourceManager.GetString("missingentry") ?? "missingentry";
    }
}
