using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Web.SessionState;

namespace FenvoRo
{
    // The members of Global_asax that the log-in page uses beside the start's.
    public partial class Global_asax
    {
        /// <summary>
        /// Keeps a logged-in user in the session as the pages read him: his UserVariables, and his name, domain and web site
        /// in the keys of their own (UserName, Domain, WebSiteID).
        /// </summary>
        public static void KeepLoggedInUser(HttpSessionState session, UserVariables userVariables)
        {
            session["UserVariables"] = userVariables;
            session["UserName"] = userVariables.UserName;
            session["Domain"] = userVariables.Domain;
            session["WebSiteID"] = userVariables.WebSiteID;
        }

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
