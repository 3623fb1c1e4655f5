/*
 * Exposes a SOAP method that sends one text message to a list of phone numbers after checking the
 * caller's credentials and the site's licence. SendSMS authenticates through the shared init call,
 * which also sets the website id used for settings lookups. It then runs SendSMS2Users
 * synchronously and returns one result entry for each recipient that was processed. SendSMS2Users
 * normalises country codes, skips duplicates and blank entries, resolves each number to a user and
 * domain, and sends and logs each message. After the first modem-level failure it stops sending
 * for the rest of the batch.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using FenvoRo;
using ELDANOR.Common.SMS;
using ELDANOR.Common;


namespace FenvoRo
{
    [WebService(Namespace = "http://SMS_Webservice.dalleFen.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SMSservice : System.Web.Services.WebService
    {
        /// <summary>
        /// Holds -1 until WebServiceCallInit sets it. It indexes WebSiteSettings, so it must be set
        /// before either method reads settings.
        /// </summary>
        private int WebSiteID = -1;

        public class SMSRecipientsRequest
        {
            public List<SMSRecipientRequest> Recipients = new List<SMSRecipientRequest>();
        }
        public class SMSRecipientRequest
        {
            public string MobileNumber = "";
            public string CountryCode = "";
        }
        public class SMSRecipientResult
        {
            /// <summary>
            /// 0 with "OK" when no modem-level failure occurred, 1 with "Could not send SMS."
            /// otherwise.
            /// </summary>
            public int ReturnCode;
            public string MobileNumber = "";
            public string CountryCode = "";
            public string ReturnMessage = "";
            public string UserName = "";
            public string Domain = "";
        }

        [WebMethod()]
        public SMSRecipientsResult SendSMS(string UserName, string Password, string Schoolname, string Message, string SenderName, SMSRecipientsRequest Recipients)
        {
            SMSRecipientsResult SMSRecipientsResult = new SMSRecipientsResult();

            Microsoft.Data.SqlClient.SqlConnection connection = null;
            // Fills ErrCode, ErrorMessage and WebSiteID through ref parameters. Any nonzero
            // ErrCode is turned into an exception, so callers never receive a result that carries
            // an error code.
            FenvoRo.Global_asax.WebServiceCallInit(UserName, Password, ref connection, ref SMSRecipientsResult.ErrorMessage, ref SMSRecipientsResult.ErrCode, ref WebSiteID);
            if (SMSRecipientsResult.ErrCode != 0)
            {
                throw new Exception(SMSRecipientsResult.ErrorMessage);
            }

            // The licence is checked per website, using the id set by the init call above.
            if (FenvoRo.Global_asax.WebSiteSettings[WebSiteID].SMSWebserviceLicense == false)
            {
                FenvoRo.Global_asax.objEventLog.WriteEntry($"({HttpContext.Current.Request.Url.AbsolutePath})({Global_asax.userManagement.GetActualAsyncMethodName()}) No license found for SMSWebservice", System.Diagnostics.EventLogEntryType.Error);
                throw new Exception($"No license found for SMSWebservice");
            }

            Global_asax.objEventLog.WriteEntry($"Message from webservice\r\nSchoolname = {Schoolname}\r\nSenderName = {SenderName}\r\nMessage = {Message}", EventLogEntryType.Information);

            // Runs the async sender on the thread pool and blocks until the whole batch is done.
            SMSRecipientsResult.Recipients = Task.Run(async () => await SendSMS2Users(Recipients, Message, SenderName, Schoolname)).GetAwaiter().GetResult();

            return SMSRecipientsResult;
        }

        private async Task<List<SMSRecipientResult>> SendSMS2Users(SMSRecipientsRequest SMSTo, string Message, string SenderName, string Schoolname)
        {
            bool SMSModemError = false;
            // Holds the keys of recipients already processed, for de-duplication. At most Count
            // keys are ever written, so the array cannot overflow.
            String[] SendSMSArr = new String[SMSTo.Recipients.Count+1];
            int Counter = 0;

            List<SMSRecipientResult> SendSMS2UsersRet = new List<SMSRecipientResult>();


            foreach (var UserInfo in SMSTo.Recipients)
            {
                SMSRecipientResult NewUser = new SMSRecipientResult();

                String CountryCode = UserInfo.CountryCode;
                // A "00" prefix becomes "+", so "0047" becomes "+47". The result entry still
                // reports the country code as it was received.
                if (CountryCode.StartsWith("00"))
                {
                    CountryCode = "+" + CountryCode.Substring(2);
                }

                // A recipient is skipped, and gets no result entry, when the same country code,
                // number and message were already processed, when the number is empty, or when the
                // message is blank. The result list can therefore be shorter than the request.
                if (!SendSMSArr.Contains(CountryCode+"\r\n"+UserInfo.MobileNumber+"\r\n"+Message)& !string.IsNullOrEmpty(UserInfo.MobileNumber) & !string.IsNullOrEmpty(Message.Trim()))
                {
                    NewUser.ReturnCode = 0;
                    NewUser.ReturnMessage = "OK";
                    NewUser.MobileNumber = UserInfo.MobileNumber;
                    NewUser.CountryCode = UserInfo.CountryCode;



                    // The lookup uses the normalised country code joined directly to the number,
                    // for example "+47" plus the number.
                    var NewUserNameDomain = await FenvoRo.Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(CountryCode + UserInfo.MobileNumber);
                    NewUser.UserName = NewUserNameDomain.Item1;
                    NewUser.Domain = NewUserNameDomain.Item2;

                    SMS SMSInfo = new SMS
                    {
                        SendToPhone = CountryCode + UserInfo.MobileNumber,
                        Message = Message,
                        ModemType = FenvoRo.Global_asax.SMSSettings.ModemType,
                        SendToUserName = NewUser.UserName,
                        SendToDomain = NewUser.Domain,
                        SendFromUserName = SenderName,
                        SendFromDomain = $"SMS from webservice. Schoolname = {Schoolname}",
                        WhenSubmitted = DateTime.Now,
                        AllowAnswerBack = false,
                        Confidential = false,
                        EntryType = EntryTypes.Manual,
                        UMSWebGeneralSettings_ID = FenvoRo.Global_asax.WebSiteSettings[WebSiteID].UMSWebGeneralSettings_ID

                    };

                    // Once a modem-level error has occurred, later recipients are not sent. They
                    // go straight to the error branch below.
                    if (!SMSModemError)
                    {
                        try
                        {
                            var SMSID = await FenvoRo.Global_asax.SMS.SendSMS2User(FenvoRo.Global_asax.SMSSettings, SMSInfo);
                            SMSInfo.SMS_ID = SMSID;
                            SMSInfo.Status = SMSStatus.Delivered;
                            SMSInfo.WhenSent = DateTime.Now;
                            await FenvoRo.Global_asax.SMS.WriteSMS2Log(FenvoRo.Global_asax.SMSSettings, SMSInfo);
                        }
                        //* The user exceeds the number of text-messages
                        catch (ELDANOR.UMSException ex)
                        {
                            // Hitting the hourly limit is logged with a MaxNumberPer status. The
                            // recipient keeps ReturnCode 0, and the batch continues.
                            if (ex.ExceptionCode == ELDANOR.UMSExceptionCode.SMSMaxNumberPas1Hour)
                            {
                                SMSInfo.Status = SMSStatus.MaxNumberPer;
                                await FenvoRo.Global_asax.SMS.WriteSMS2Log(FenvoRo.Global_asax.SMSSettings, SMSInfo);
                            }
                            //* UMSMobilePhoneNotFound  = 50;
                            else if (ex.ExceptionCode != ELDANOR.UMSExceptionCode.UMSMobilePhoneNotFound)
                                SMSModemError = true;

                        }
                        catch (Exception ex)
                        {
                            SMSModemError = true;
                        }
                    }

                    if (SMSModemError)
                    {
                        NewUser.ReturnCode = 1;
                        NewUser.ReturnMessage = "Could not send SMS.";
                        // Writes a SendError log entry. If that write also fails, the recipient
                        // still gets ReturnCode 1 and processing continues.
                        try
                        {
                            SMSInfo.Status = SMSStatus.SendError;
                            await FenvoRo.Global_asax.SMS.WriteSMS2Log(FenvoRo.Global_asax.SMSSettings, SMSInfo);
                        }
                        catch (Exception ex)
                        {
                            NewUser.ReturnCode = 1;
                            NewUser.ReturnMessage = "Could not send SMS.";
                        }
                    }
                    // The key is recorded only after processing, so a later identical recipient is
                    // skipped even if this one failed.
                    SendSMSArr[Counter]= CountryCode + "\r\n" + UserInfo.MobileNumber + "\r\n" + Message;
                    Counter++;
                    SendSMS2UsersRet.Add(NewUser);

                }
            }
            return SendSMS2UsersRet;
        }

        public class SMSRecipientsResult
        {
            /// <summary>
            /// Set by WebServiceCallInit. SendSMS throws instead of returning when it is nonzero.
            /// </summary>
            public int ErrCode;
            public string ErrorMessage = "";
            public List<SMSRecipientResult> Recipients = new List<SMSRecipientResult>();
        }

    }
}
