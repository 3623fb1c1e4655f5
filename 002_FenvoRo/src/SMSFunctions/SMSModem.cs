using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ELDANOR;
using ELDANOR.Common.SMS;
using Microsoft.Data.SqlClient;

namespace SMSFunctions
{
    /// <summary>
    /// The SMS modem/gateway settings of the site (table SMSSettings): which modem, its address, the country code of
    /// national numbers, the numbers never sent to, whether UCS2 (unicode) messages are allowed and how long a send may take.
    /// </summary>
    public class SMSSettings
    {
        public ModemTypes ModemType { get; set; } = ModemTypes.dalleFenModem;
        public string ModemURL { get; set; } = "";
        public string LocalCountryCode { get; set; } = "+45";
        public List<string> BlackListet { get; set; } = new List<string>();
        public bool AllowUCS2 { get; set; }
        public int SendTimeOut { get; set; } = 30;

        public SMSSettings Copy()
        {
            var copy = (SMSSettings)MemberwiseClone();
            copy.BlackListet = new List<string>(BlackListet);
            return copy;
        }

        /// <summary>Reads the settings row; the defaults stand when the table holds none.</summary>
        public static SMSSettings Load(SqlConnection connection)
        {
            var settings = new SMSSettings();
            using (SqlDataReader reader = new SqlCommand("Select Top 1 * From SMSSettings Order By ID", connection).ExecuteReader())
            {
                if (reader.Read())
                {
                    settings.ModemType = (ModemTypes)(int)reader["ModemType"];
                    settings.ModemURL = Convert.ToString(reader["ModemURL"]);
                    settings.LocalCountryCode = Convert.ToString(reader["LocalCountryCode"]);
                    settings.BlackListet = Convert.ToString(reader["BlackListet"]).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                    settings.AllowUCS2 = (bool)reader["AllowUCS2"];
                    settings.SendTimeOut = (int)reader["SendTimeOut"];
                }
            }
            return settings;
        }
    }

    /// <summary>
    /// Sends SMS through the modem/gateway the settings name and keeps the SMS log (table SMSLog): the log rows are written
    /// by the pages after each send, and the modem's status callbacks update them by the id the modem gave.
    /// </summary>
    public class SMSModem
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Hands the SMS to the modem and returns the id the modem gives it. The dalleFen modem takes the message as a form post
        /// (to, message, allowreply, ucs2) and answers with the id.
        /// </summary>
        public async Task<string> SendSMS2User(SMSSettings settings, SMS sms)
        {
            if (string.IsNullOrWhiteSpace(sms.SendToPhone))
            {
                throw new UMSException("No mobile number to send to", UMSExceptionCode.NoSMSPhoneNumberFound);
            }
            if (settings.ModemType != ModemTypes.dalleFenModem)
            {
                throw new NotSupportedException("SMS modem type not supported: " + settings.ModemType);
            }

            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["to"] = sms.SendToPhone,
                ["message"] = sms.Message,
                ["allowreply"] = sms.AllowAnswerBack ? "1" : "0",
                ["ucs2"] = settings.AllowUCS2 ? "1" : "0"
            });
            HttpResponseMessage response;
            using (var timeout = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(settings.SendTimeOut)))
            {
                try
                {
                    response = await client.PostAsync(settings.ModemURL, form, timeout.Token);
                }
                catch (TaskCanceledException)
                {
                    throw new UMSException("The SMS modem did not answer within " + settings.SendTimeOut + " seconds", UMSExceptionCode.SMSModemTimeOutException);
                }
                catch (HttpRequestException ex)
                {
                    throw new UMSException("The SMS modem could not be reached: " + ex.Message, UMSExceptionCode.SendSMSNoResponse, ex);
                }
            }
            string id = (await response.Content.ReadAsStringAsync()).Trim();
            if (!response.IsSuccessStatusCode || id.Length == 0)
            {
                throw new UMSException("The SMS modem refused the message: " + (int)response.StatusCode + " " + id, UMSExceptionCode.SendSMSNoResponse);
            }
            return id;
        }

        public async Task WriteSMS2Log(SMSSettings settings, SMS sms)
        {
            using (SqlConnection connection = await FenvoRo.Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
Insert Into SMSLog (SMS_ID, SendToPhone, SendToUserName, SendToDomain, SendFromUserName, SendFromDomain, Message, ModemType
, WhenSubmitted, WhenSent, AllowAnswerBack, Confidential, EntryType, UMSWebGeneralSettings_ID, Status)
Values (@SMS_ID, @SendToPhone, @SendToUserName, @SendToDomain, @SendFromUserName, @SendFromDomain, @Message, @ModemType
, @WhenSubmitted, @WhenSent, @AllowAnswerBack, @Confidential, @EntryType, @UMSWebGeneralSettings_ID, @Status)", connection);
                command.Parameters.AddWithValue("@SMS_ID", sms.SMS_ID ?? "");
                command.Parameters.AddWithValue("@SendToPhone", sms.SendToPhone ?? "");
                command.Parameters.AddWithValue("@SendToUserName", sms.SendToUserName ?? "");
                command.Parameters.AddWithValue("@SendToDomain", sms.SendToDomain ?? "");
                command.Parameters.AddWithValue("@SendFromUserName", sms.SendFromUserName ?? "");
                command.Parameters.AddWithValue("@SendFromDomain", sms.SendFromDomain ?? "");
                command.Parameters.AddWithValue("@Message", sms.Message ?? "");
                command.Parameters.AddWithValue("@ModemType", (int)settings.ModemType);
                command.Parameters.AddWithValue("@WhenSubmitted", sms.WhenSubmitted);
                command.Parameters.AddWithValue("@WhenSent", (object)sms.WhenSent ?? DBNull.Value);
                command.Parameters.AddWithValue("@AllowAnswerBack", sms.AllowAnswerBack);
                command.Parameters.AddWithValue("@Confidential", sms.Confidential);
                command.Parameters.AddWithValue("@EntryType", (int)sms.EntryType);
                command.Parameters.AddWithValue("@UMSWebGeneralSettings_ID", sms.UMSWebGeneralSettings_ID);
                command.Parameters.AddWithValue("@Status", (int)sms.Status);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>The modem's report that the SMS with this id has been sent, and when.</summary>
        public async Task UpdateSMSLog_Success(string smsID, DateTime whenSent)
        {
            await UpdateLog(smsID, SMSStatus.Success, whenSent);
        }

        /// <summary>The modem's report of a status other than sent for the SMS with this id.</summary>
        public async Task UpdateSMS2LogStatus(string smsID, SMSStatus status)
        {
            await UpdateLog(smsID, status, null);
        }

        private static async Task UpdateLog(string smsID, SMSStatus status, DateTime? whenSent)
        {
            using (SqlConnection connection = await FenvoRo.Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Update SMSLog Set Status = @Status, WhenSent = IsNull(@WhenSent, WhenSent), WhenSentFromGateway = IsNull(@WhenSent, WhenSentFromGateway) Where (SMS_ID = @SMS_ID)", connection);
                command.Parameters.AddWithValue("@Status", (int)status);
                command.Parameters.AddWithValue("@WhenSent", (object)whenSent ?? DBNull.Value);
                command.Parameters.AddWithValue("@SMS_ID", smsID ?? "");
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>A number without the local country code (+45 or 0045 for a Danish site), as national numbers are kept.</summary>
        public string SMSStripLocalCountryCode(SMSSettings settings, string phoneNumber)
        {
            string number = (phoneNumber ?? "").Replace(" ", "");
            string code = settings.LocalCountryCode.TrimStart('+');
            foreach (string prefix in new[] { "+" + code, "00" + code })
            {
                if (code.Length > 0 && number.StartsWith(prefix))
                {
                    return number.Substring(prefix.Length);
                }
            }
            return number;
        }
    }
}
