namespace ELDANOR.Common
{
    /// <summary>The languages an SMS subscriber can choose for the SMS texts; the numbers are those of LanguageTypes.</summary>
    public enum Language
    {
        Danish = (int)LanguageTypes.da_DK,
        English = (int)LanguageTypes.en
    }
}
