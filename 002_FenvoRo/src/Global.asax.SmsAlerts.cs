using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    // The members of Global_asax that the SMS alert page (FenvoRo/SMSAlert) calls.
    public partial class Global_asax
    {
        /// <summary>Whether the text is an e-mail address (the SMS alert's extra mail addresses).</summary>
        public static bool CheckValidEmail(string strIn)
        {
            try
            {
                return Regex.IsMatch(strIn,
                       @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                       @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        public partial class UMSPage
        {
            /// <summary>
            /// A page that checks its log-in itself; with sendSessionIDCookie it sends the session's cookie with its answer,
            /// so that the pop-up it is opened in keeps the session of the page that opened it.
            /// </summary>
            public UMSPage(bool needsAuthentication = false, bool sendSessionIDCookie = false) : this(needsAuthentication)
            {
                if (sendSessionIDCookie)
                {
                    PreInit += (sender, e) => SendSessionIDCookie();
                }
            }

            private void SendSessionIDCookie()
            {
                if (Context?.Session == null || Context.Session.IsCookieless)
                {
                    return;
                }
                var section = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
                Response.Cookies.Set(new HttpCookie(section?.CookieName ?? "ASP.NET_SessionId", Session.SessionID) { HttpOnly = true, Path = "/" });
            }
        }
    }
}
