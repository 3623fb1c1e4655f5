using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using FenvoRo;

/// <summary>What the site does with the SMS it receives from the modem.</summary>
public static partial class SMSActions
{
    /// <summary>Which users' records an action (such as a password reset by SMS) covers.</summary>
    public enum RecordType
    {
        Students,
        Employees,
        All
    }

    /// <summary>
    /// An SMS received by the modem: written to the log of received SMS (SMSReceiveLog) with the user the sender's number
    /// is registered to (none when the number is unknown), then acted on by its first word and answered by SMS in the user's
    /// language: a student's absence keyword (AbsenceSMSSettings) runs What2Do, whose answer is sent back; the password reset
    /// keyword (on a site with the SMS server's change-password licence) adds a request to SMS_RequestPasswordList and sends
    /// the link to its confirmation page (/_/ResetPasswordPage.aspx?id=); an unknown number or keyword gets the texts for them.
    /// </summary>
    public static async Task CheckSMS(string hostHeaderName, string absolutePath, string from, string message, DateTime received, string orgMessageXML)
    {
        (string userName, string domain) = await Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(from);
        using (SqlConnection connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            var command = new SqlCommand(@"
Insert Into SMSReceiveLog (ReceivedFrom, UserName, Domain, Message, ReceivedFromGateway, WhenWritten2DB, OrgMessage)
Values (@ReceivedFrom, @UserName, @Domain, @Message, @ReceivedFromGateway, GETDATE(), @OrgMessage)", connection);
            command.Parameters.AddWithValue("@ReceivedFrom", from);
            command.Parameters.AddWithValue("@UserName", userName);
            command.Parameters.AddWithValue("@Domain", domain);
            command.Parameters.AddWithValue("@Message", message);
            command.Parameters.AddWithValue("@ReceivedFromGateway", received);
            command.Parameters.AddWithValue("@OrgMessage", orgMessageXML ?? "");
            await command.ExecuteNonQueryAsync();
        }

        int webSiteID = Math.Max(0, Global_asax.GetWebSiteIDFromHostHeaderName(hostHeaderName));
        WebSettings site = Global_asax.WebSiteSettings[webSiteID];
        LanguageTypes language = await GetSMSLanguage(from, site.LanguageID);
        SMS_Global_Strings texts = Global_asax.SMSGlobalStrings.FirstOrDefault(x => x.LanguageID == language) ?? new SMS_Global_Strings();
        string keyword = (message ?? "").Trim().Split(' ')[0];
        var keywords = Global_asax.AbsenceSMSSettingsArr.Where(x => !x.Employee).Select(x => x.Keyword).ToList();
        if (site.SMSServerChangePasswordLicense)
        {
            keywords.Add(texts.ResetPasswordKeyword);
        }

        string answer;
        var entryType = EntryTypes.SmsReceivedOk;
        bool confidential = false;
        if (string.IsNullOrEmpty(userName))
        {
            answer = texts.NoNumberRegistered;
            entryType = EntryTypes.SmsReceivedNotAllowed;
        }
        else if (site.SMSServerChangePasswordLicense && string.Equals(keyword, texts.ResetPasswordKeyword, StringComparison.OrdinalIgnoreCase))
        {
            ChangePasswordRequest request = await Global_asax.SMS_RequestPasswordList.AddRequest(userName, from, domain, language, new List<RecordType> { RecordType.All });
            answer = (await Global_asax.GenerateGlobalSMS(texts.ResetPasswordLinkSMS, webSiteID, userName, ""))
                .Replace("<Link>", "https://" + hostHeaderName + "/_/ResetPasswordPage.aspx?id=" + request.Guid);
            confidential = true;
        }
        else if (keywords.Contains(keyword, StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                await What2Do(hostHeaderName, absolutePath, from, message, received, null);
                answer = "";
            }
            catch (UMSException ex) when (ex.ExceptionCode == UMSExceptionCode.SmsFailure)
            {
                answer = ex.Message;
            }
        }
        else
        {
            answer = texts.UnknownSMSKeyWord.Replace("<Keywords>", string.Join("\r\n", keywords));
            entryType = EntryTypes.SmsReceivedNotRegisteredCorrectly;
        }

        if (!string.IsNullOrWhiteSpace(answer))
        {
            var sms = new SMS
            {
                SendToPhone = from,
                Message = answer,
                ModemType = Global_asax.SMSSettings.ModemType,
                SendToUserName = userName,
                SendToDomain = domain,
                SendFromUserName = "SMS answer",
                SendFromDomain = hostHeaderName,
                WhenSubmitted = DateTime.Now,
                Confidential = confidential,
                EntryType = entryType,
                UMSWebGeneralSettings_ID = site.UMSWebGeneralSettings_ID
            };
            sms.SMS_ID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
            sms.Status = SMSStatus.Sent;
            sms.WhenSent = DateTime.Now;
            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
        }
    }

    /// <summary>The language the number was registered with for SMS (ActivitiesSMSPhoneNumbers), else the site's.</summary>
    private static async Task<LanguageTypes> GetSMSLanguage(string phoneNumber, LanguageTypes siteLanguage)
    {
        using (SqlConnection connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            var command = new SqlCommand("Select Top 1 Language From ActivitiesSMSPhoneNumbers Where PhoneNumber = @PhoneNumber", connection);
            command.Parameters.AddWithValue("@PhoneNumber", phoneNumber ?? "");
            object language = await command.ExecuteScalarAsync();
            return language == null || language == DBNull.Value ? siteLanguage : (LanguageTypes)Convert.ToInt32(language);
        }
    }
}
