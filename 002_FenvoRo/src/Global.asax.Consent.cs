using System;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    // The members of Global_asax the consent module (Dallefen.ConsentGenerator) calls.
    public partial class Global_asax
    {
        /// <summary>
        /// Sends an HTML mail to each address (and a copy to bcc when given) through the mail account of the user's
        /// domain, else the first mail account; from the address given, else the account's own.
        /// </summary>
        public static async Task SendMailNew(string absolutePath, UserVariables userVariables, string subject, string body, string fromAddress, string[] toAddresses, string bcc)
        {
            var account = domainAccounts.FirstOrDefault(x => x.MailAccount != null && x.Domain.Equals(userVariables.Domain ?? "", StringComparison.OrdinalIgnoreCase))?.MailAccount
                ?? domainAccounts.Select(x => x.MailAccount).Concat(mailAccounts).FirstOrDefault(x => x != null)
                ?? throw new Exception("(" + absolutePath + ") No mail account to send from");
            var from = string.IsNullOrWhiteSpace(fromAddress) ? account.MailAccountFrom : fromAddress;
            foreach (var to in toAddresses.Concat(string.IsNullOrWhiteSpace(bcc) ? new string[0] : new[] { bcc }))
            {
                await userManagement.SendMailAsync(account.ID, from, to, subject, body, true);
            }
        }
    }
}
