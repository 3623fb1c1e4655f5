using ELDANOR.Common;

namespace FenvoRo
{
    // The members of Global_asax that the log-in page uses beside the start's.
    public partial class Global_asax
    {
        /// <summary>The language a page's language switch names (its hidden field: danish, english, no, german, gl); else the site's.</summary>
        public static LanguageTypes convertLanguageToEnum(string language)
        {
            switch (language.Trim().ToLower())
            {
                case "danish":
                    return LanguageTypes.da_DK;
                case "english":
                    return LanguageTypes.en;
                case "no":
                    return LanguageTypes.no;
                case "german":
                    return LanguageTypes.de_DE;
                case "gl":
                    return LanguageTypes.kl_GL;
                default:
                    return LanguageID;
            }
        }
    }
}
