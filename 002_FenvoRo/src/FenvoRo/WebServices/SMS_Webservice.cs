using System.Collections.Generic;
using System.Web.Services;

namespace FenvoRo
{
    /// <summary>
    /// The SMS web service (http://SMS_Webservice.dalleFen.example/) as the log-in page's WebserviceTest() names it: its
    /// recipients request. FenvoRo/smsservice.asmx.cs holds the same service as SMSservice, with its sending; it joins with
    /// the SMS pages, and then this class and that one become one.
    /// </summary>
    public class SMS_Webservice : WebService
    {
        public class SMSRecipientsRequest
        {
            public List<SMSRecipientRequest> Recipients = new List<SMSRecipientRequest>();
        }

        public class SMSRecipientRequest
        {
            public string MobileNumber = "";
            public string CountryCode = "";
        }
    }
}
