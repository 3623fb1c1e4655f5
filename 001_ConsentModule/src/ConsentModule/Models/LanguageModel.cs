namespace ConsentModule.Models
{
    /// <summary>
    /// A language the questions are written in, as the server's api/GetLanguages lists them.
    /// </summary>
    public class LanguageModel
    {
        public int LCID { get; set; }
        public string? Culture { get; set; }
    }
}
