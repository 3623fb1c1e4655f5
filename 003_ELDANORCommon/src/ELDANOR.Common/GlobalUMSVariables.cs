namespace ELDANOR.Common
{
    /// <summary>Conversions between the language settings of users and web sites and the cultures they mean.</summary>
    public static class GlobalUMSVariables
    {
        /// <summary>The culture (its LCID) of a language setting.</summary>
        public static LanguageCodes Convert_LanguageTypes_To_LanguageCodes(this LanguageTypes languageType)
        {
            switch (languageType)
            {
                case LanguageTypes.da_DK: return LanguageCodes.da_DK;
                case LanguageTypes.no: return LanguageCodes.nb_NO;
                case LanguageTypes.fo_FO: return LanguageCodes.fo_FO;
                case LanguageTypes.kl_GL: return LanguageCodes.kl_GL;
                case LanguageTypes.de_DE: return LanguageCodes.de_DE;
                case LanguageTypes.en_AU: return LanguageCodes.en_AU;
                default: return LanguageCodes.en_US;
            }
        }

        /// <summary>The text with each web address that is not already a link made a link that opens in a new window.</summary>
        public static string ConvertLinksToHref(string text)
        {
            if (string.IsNullOrEmpty(text)) return text ?? "";
            return System.Text.RegularExpressions.Regex.Replace(text, @"(?<![""'=>])\b(https?://[^\s<>""']+)",
                "<a href=\"$1\" target=\"_blank\">$1</a>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}

