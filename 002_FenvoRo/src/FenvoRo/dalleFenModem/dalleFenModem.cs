/*
 * SOAP web service that receives callbacks about SMS messages as XML strings. IncomingSMS turns an
 * incoming message into an SMS object, decodes and filters its text, and passes it to
 * SMSActions.CheckSMS. UpdateStatus writes a delivery outcome to the SMS log. Both block on their
 * async work and write any exception, with the message XML, to the event log instead of returning
 * an error to the caller.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Net.Mail;
using CookComputing.XmlRpc;
using System.Web;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Web.Services;
using System.Threading.Tasks;
using ELDANOR.Data.Models.Sms;
using ELDANOR.Common;

namespace FenvoRo
{
    [WebService(Namespace = "http://dalleFenModem.dalleFen.dk/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class dalleFenModemNew : WebService
    {
        /// <summary>
        /// Called when an incoming SMS arrives
        /// </summary>
        /// <param name="SMS"></param>
        [WebMethod]
        public void IncomingSMS(string SMS)
        {
            // Holds the raw input so that a failure during parsing still logs what arrived. It is
            // replaced by the re-serialized object once parsing succeeds.
            string OrgMessageXML = SMS;
            try
            {
                if (string.IsNullOrEmpty(SMS))
                {
                    return;
                }

                //Convert the xml string data to a class
                ELDANOR.Data.Models.Sms.SMS NewSMS = (ELDANOR.Data.Models.Sms.SMS)Global_asax.userManagement.ConvertToClass(SMS, new ELDANOR.Data.Models.Sms.SMS());

                NewSMS.message = Global_asax.userManagement.ConvertXML2String(NewSMS.message);

                // Messages containing the loop-back marker, matched case-insensitively, are
                // dropped before URL decoding.
                if (NewSMS.message.ToLower().Contains("timesettings_loop_back_msg"))
                {
                    return;
                }

                // URL decoding turns, for example, "Hi%20there+you" into "Hi there you".
                NewSMS.message = HttpUtility.UrlDecode(NewSMS.message);

                OrgMessageXML = Global_asax.userManagement.ConvertObjectToXmlString(NewSMS);

                if (!string.IsNullOrWhiteSpace(NewSMS.from) && !string.IsNullOrWhiteSpace(NewSMS.message) && DateTime.MinValue != NewSMS.received)
                {
                    // The host header and path are read here because HttpContext.Current is not
                    // available inside the Task.Run delegate, which runs on a pool thread.
                    string HostHeaderName = HttpContext.Current.Request.ServerVariables["HTTP_HOST"];
                    string AbsolutePath = HttpContext.Current.Request.Url.AbsolutePath;

                    // Task.Run with GetResult makes the web method wait until CheckSMS finishes,
                    // and any exception it throws reaches the catch below.
                    Task.Run(async () =>
                    {
                        await SMSActions.CheckSMS(HostHeaderName, AbsolutePath, NewSMS.from, NewSMS.message, NewSMS.received.Value, OrgMessageXML);
                    }).GetAwaiter().GetResult();
                }

            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("Error reading data stream.\r\n" + OrgMessageXML + "\r\n" + string.Join("\r\n", new[] { ex.ToString() }), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// This method is called when a sms is send, with information of if it has been send correct or has failed.
        /// </summary>
        /// <param name="SMS"></param>
        [WebMethod]
        public void UpdateStatus(string SMS)
        {
            string OrgMessageXML = SMS;

            try
            {
                if (string.IsNullOrEmpty(SMS))
                {
                    return;
                }

                ELDANOR.Data.Models.Sms.SMS NewSMS = (ELDANOR.Data.Models.Sms.SMS)Global_asax.userManagement.ConvertToClass(SMS, new ELDANOR.Data.Models.Sms.SMS());
                OrgMessageXML = Global_asax.userManagement.ConvertObjectToXmlString(NewSMS);

                // A status of 0 goes to UpdateSMSLog_Success with the sent time. Any other value
                // is cast to SMSStatus and stored through UpdateSMS2LogStatus.
                if (NewSMS.status == 0)
                {
                    Task.Run(async () =>
                    {
                        await Global_asax.SMS.UpdateSMSLog_Success(NewSMS.id.ToString(), NewSMS.sent.Value);
                    }).GetAwaiter().GetResult();
                }
                else
                {
                    Task.Run(async () =>
                    {
                        await Global_asax.SMS.UpdateSMS2LogStatus(NewSMS.id.ToString(), (ELDANOR.Common.SMS.SMSStatus)NewSMS.status);
                    }).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("Error reading data stream.\r\n" + OrgMessageXML + "\r\n" + string.Join("\r\n", new[] { ex.ToString() }), EventLogEntryType.Error);
            }
        }
    }
}
