using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using ELDANOR.Common.SSO;
using FenvoRo;

public static partial class SMSActions
{
    /// <summary>
    /// A password reset a user asked for by SMS and confirmed on ResetPasswordPage: the user gets a new password, set in his
    /// domain's directory when the site's users log in from Active Directory and kept in the site's database, and it is sent to
    /// his phone number in his language (NewPasswordSMS); the SMS is logged.
    /// </summary>
    public static async Task ResetPassword(string hostHeaderName, string absolutePath, string userName, string userDomain, List<RecordType> recordTypes,
        string phoneNumber, LanguageTypes languageID, int webSiteID)
    {
        WebSettings site = Global_asax.WebSiteSettings[Math.Max(0, webSiteID)];
        string password = (await Global_asax.userManagement.GeneratePassword(new List<string> { userName }, true, null)).First().Value;

        if (site.UseLoginFrom == LoginFrom.InternalAD || site.UseLoginFrom == LoginFrom.ExternalAD)
        {
            DomainAccount account = Global_asax.domainAccounts.FirstOrDefault(x => string.Equals(x.Domain, userDomain, StringComparison.OrdinalIgnoreCase))
                ?? throw new Exception("No domain settings found in database for domain = " + userDomain);
            Global_asax.AD_WEB.ResetPassword4User(userName, password, false, account.Domain, account.Username, account.Password);
        }
        await Global_asax.InsertPasswordIntoDB(userName, password, "UMS Web");

        string text = (Global_asax.SMSGlobalStrings.FirstOrDefault(x => x.LanguageID == languageID) ?? new SMS_Global_Strings()).NewPasswordSMS;
        var sms = new SMS
        {
            SendToPhone = phoneNumber,
            Message = await Global_asax.GenerateGlobalSMS(text, Math.Max(0, webSiteID), userName, password),
            ModemType = Global_asax.SMSSettings.ModemType,
            SendToUserName = userName,
            SendToDomain = userDomain,
            SendFromUserName = "Reset password",
            SendFromDomain = hostHeaderName,
            WhenSubmitted = DateTime.Now,
            Confidential = true,
            EntryType = EntryTypes.SMS,
            UMSWebGeneralSettings_ID = site.UMSWebGeneralSettings_ID
        };
        sms.SMS_ID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
        sms.Status = SMSStatus.Sent;
        sms.WhenSent = DateTime.Now;
        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
    }
}
