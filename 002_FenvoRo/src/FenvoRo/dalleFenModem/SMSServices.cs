using System;
using System.Web;
using System.Web.Services;
using System.Threading.Tasks;
using CookComputing.XmlRpc;
using System.Xml.Serialization;

namespace FenvoRo
{
    [WebService(Namespace = "http://www.dallefen.dk/SMS_Server/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SMSServicesNew : WebService
    {
        /// <summary>
        /// Checks if the mobile phone number belongs to a user.
        /// </summary>
        /// <param name="MobilePhoneNumber">Tha phonenumber that need to be verified.</param>
        [WebMethod]
        public bool CheckMobilePhoneNumberExists(string MobilePhoneNumber)
        {
            string UsernameAndDomain = Task.Run(async () =>
            {
                return await Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(MobilePhoneNumber);
            }).GetAwaiter().GetResult().Item1;

            if (string.IsNullOrEmpty(UsernameAndDomain))
            {
                return false;
            }

            return true;
        }
    }
}
