namespace ELDANOR.Data.Models.Localization
{
    /// <summary>A text of the site in one language (Translations).</summary>
    public class Translation
    {
        public string TextKey { get; set; }
        public int LanguageID { get; set; }
        public string Text { get; set; }
    }
}
