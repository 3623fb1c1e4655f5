using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace UserManagement
{
    // The routines the SMS alert page (FenvoRo/SMSAlert) calls.
    public partial class UserManagement
    {
        /// <summary>The items in chunks of the size given (the last one smaller), in their order.</summary>
        public static IEnumerable<List<T>> ChunkifyIEnumerable<T>(IEnumerable<T> items, int chunkSize)
        {
            var chunk = new List<T>(chunkSize);
            foreach (var item in items)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }
            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }

        /// <summary>Sends the mail through the mail account with the id given.</summary>
        public Task SendMailAsync(MailMessage message, int mailAccountID)
        {
            return SendMailAsync(mailAccountID, message.From.ToString(), string.Join(",", message.To.Select(x => x.ToString())), message.Subject, message.Body, message.IsBodyHtml);
        }
    }
}
