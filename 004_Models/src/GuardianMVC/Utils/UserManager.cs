using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Configuration;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ELDANOR;
using GuardianMVC.Models;
using GuardianWeb.Properties;

namespace GuardianMVC.Utils
{
    /// <summary>
    /// Guardians sign up and reset their password with their mobile phone number or e-mail address: a new PIN is stored
    /// as the user's password and sent by SMS (the gateway of the appSetting "SMSGateway") or by e-mail (Web.config's mail settings).
    /// </summary>
    public static class UserManager
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>The guardian user the administration created with this phone number or e-mail address.</summary>
        public static User FindUser(string phoneOrMail)
        {
            var user = Find(phoneOrMail);
            if (user == null)
            {
                throw IsMail(phoneOrMail)
                    ? new UMSException("E-mailadressen blev ikke fundet i systemet. Prøv igen.", UMSExceptionCode.MailNotFound)
                    : new UMSException("Telefonnummeret blev ikke fundet i systemet. Prøv igen.", UMSExceptionCode.PhoneNotFound);
            }
            return user;
        }

        /// <summary>Gives the user a PIN as password and sends it to the phone or address the user signed up with.</summary>
        public static async Task CreateUser(User user, string phoneOrMail)
        {
            await SendNewPin(user, phoneOrMail);
        }

        /// <summary>Gives the user (found by user name, phone number or e-mail address) a new PIN and sends it.</summary>
        public static async Task ResetPassword(string username)
        {
            var user = Find(username);
            if (user == null)
            {
                throw new Exception("User not found");
            }
            await SendNewPin(user, username);
        }

        private static User Find(string phoneOrMail)
        {
            if (string.IsNullOrWhiteSpace(phoneOrMail))
            {
                return null;
            }
            return SqlUtil.ReadSql(Resources.FindUserByPhone, new { PhoneOrMail = phoneOrMail.Trim() }, reader =>
            {
                if (!reader.Read())
                {
                    return null;
                }
                return new User
                {
                    ID = (int)reader["ID"],
                    Username = reader["UserName"].ToString(),
                    MobilePhone = reader["MobilePhone"].ToString(),
                    Email = reader["Email"].ToString(),
                };
            });
        }

        private static async Task SendNewPin(User user, string phoneOrMail)
        {
            var pin = NewPin();
            var text = "Din pinkode til " + Settings.WebSettings[user.WebsiteID].DisplayName + " er: " + pin;
            var keyAndSalt = PasswordUtil.GenerateKeyAndSalt(pin);
            SqlUtil.ExecuteSql(Resources.GenerateNewPassword, new { user.ID, Key = keyAndSalt.key, Salt = keyAndSalt.salt });
            if (IsMail(phoneOrMail) || string.IsNullOrWhiteSpace(user.MobilePhone))
            {
                using (var smtp = new SmtpClient())
                {
                    // Mono's SmtpClient reads the host from Web.config's mail settings but not the delivery method
                    var mailSettings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    if (mailSettings?.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        smtp.PickupDirectoryLocation = mailSettings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    var from = Settings.WebSettings[user.WebsiteID].SupportMail;
                    smtp.Send(new MailMessage(string.IsNullOrWhiteSpace(from) ? "guardian@localhost" : from, user.Email, "Pinkode", text));
                }
            }
            else
            {
                var answer = await Http.PostAsync(ConfigurationManager.AppSettings["SMSGateway"], new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "to", user.MobilePhone },
                    { "message", text },
                }));
                answer.EnsureSuccessStatusCode();
            }
        }

        private static bool IsMail(string phoneOrMail)
        {
            return phoneOrMail != null && phoneOrMail.Contains("@");
        }

        private static string NewPin()
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString("D6");
        }
    }
}
