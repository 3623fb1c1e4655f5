using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using ELDANOR;
using ELDANOR.Data.Models;
using FenvoRo.Dallefen.Common;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>Checks the user info the user entered: phone numbers of digits only (8 at least), a private mail that is an address. Returns it cleaned.</summary>
        public static UserInfo VerifyUserInfo(SqlConnection connection, string userName, UserInfo info, UserVariables userVariables)
        {
            string Phone(string number, bool required)
            {
                var cleaned = (number ?? "").Replace(" ", "");
                if (cleaned == "" && !required)
                    return "";
                var digits = cleaned.StartsWith("+") ? cleaned.Substring(1) : cleaned;
                if (digits.Length < 8 || !digits.All(char.IsDigit))
                    throw new UMSException($"The phone number '{number}' is not valid.", UMSExceptionCode.EasyTextPhoneValidationException);
                return cleaned;
            }
            var mail = (info.PrivateMail ?? "").Trim();
            if (mail != "")
            {
                try { mail = new MailAddress(mail).Address; }
                catch (FormatException) { throw new Exception($"The e-mail address '{info.PrivateMail}' is not valid."); }
            }
            return new UserInfo
            {
                Username = userName,
                MobilePhone = Phone(info.MobilePhone, false),
                PrivateMobilePhone = Phone(info.PrivateMobilePhone, false),
                WorkMobilePhone = Phone(info.WorkMobilePhone, false),
                WorkPhoneNumber = Phone(info.WorkPhoneNumber, false),
                PhoneNumber = Phone(info.PhoneNumber, false),
                PrivateMail = mail
            };
        }

        /// <summary>Saves a picture the user took of himself among the app's selfies: approved at once or pending approval, as the site is set.</summary>
        public static async Task SaveSelfieImage(byte[] image, string userName, int webSiteID)
        {
            var settings = WebSiteSettings[webSiteID];
            var folder = LocalPath(settings.AppSelfieUNC + (settings.AppSelfieAutoApprovePictures ? "approved\\" : "pending\\"));
            Directory.CreateDirectory(folder);
            var name = settings.SavePicturesWithSSN ? await GetCPR(userName) : userName;
            File.WriteAllBytes(Path.Combine(folder, name + ".jpg"), image);
        }
    }
}
