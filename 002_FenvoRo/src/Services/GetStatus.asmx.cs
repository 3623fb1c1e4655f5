/*
 * A script-callable ASMX web service whose three methods each return a fixed string and read no
 * data, so every call to Jobs, UNI_logins or Failsafe gives the same text.
 */
using System.Web.Services;

namespace FenvoRo
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class GetStatus : System.Web.Services.WebService
    {
        [WebMethod]
        public string Jobs()
        {
            return "Jobs";
        }

        [WebMethod]
        public string UNI_logins()
        {
            return "Missing unilogins";
        }

        [WebMethod]
        public string Failsafe()
        {
            return "Failsafe";
        }
    }
}
