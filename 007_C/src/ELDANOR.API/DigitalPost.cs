using System;
using System.Data.Common;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.DigitalPost;

namespace ELDANOR.API
{
    /// <summary>
    /// Letters to citizens' Digital Post: each memo is handed to the Digital Post server (which delivers it) as JSON, and
    /// what was sent is kept in DigitalPostLog.
    /// </summary>
    public static class DigitalPost
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>The address the Digital Post server takes memos at; while it is not set, no memo can be sent.</summary>
        public static string ServerUrl { get; set; }

        /// <summary>Hands the memo to the Digital Post server; throws when the server does not take it.</summary>
        public static async Task SendMemo(DownloadOptions downloadOptions, Memo memo)
        {
            if (string.IsNullOrWhiteSpace(ServerUrl))
            {
                throw new InvalidOperationException("No Digital Post server is set up");
            }

            var body = JsonSerializer.Serialize(new
            {
                memo.DigitalPostSettings_ID,
                memo.CPR,
                memo.Label,
                memo.Message,
                memo.Confidential,
                SenderSystem = memo.SenderSystem.ToString(),
                DownloadOptions = downloadOptions.ToString(),
            });
            using (var response = await Client.PostAsync(ServerUrl, new StringContent(body, Encoding.UTF8, "application/json")))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException("The Digital Post server answered " + (int)response.StatusCode + ": " + await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>Keeps the memo, its status and who sent it in DigitalPostLog.</summary>
        public static async Task Write2Log(DbConnection connection, Memo memo)
        {
            var command = connection.CreateCommand();
            command.CommandText = @"
INSERT INTO DigitalPostLog (SLI_ID, SenderSLI_ID, Confidential, Status, StatusMessage, WhenSubmitted, WhenSent, Label, Message, DigitalPostStatusMessage, SenderSystem, DigitalPostSettings_ID)
VALUES (@SLI_ID, @SenderSLI_ID, @Confidential, @Status, @StatusMessage, @WhenSubmitted, @WhenSent, @Label, @Message, @DigitalPostStatusMessage, @SenderSystem, @DigitalPostSettings_ID)";
            command.Parameters.Add(new SqlParameter("SLI_ID", memo.SLI_ID));
            command.Parameters.Add(new SqlParameter("SenderSLI_ID", memo.SenderSLI_ID));
            command.Parameters.Add(new SqlParameter("Confidential", memo.Confidential));
            command.Parameters.Add(new SqlParameter("Status", (int)memo.Status));
            command.Parameters.Add(new SqlParameter("StatusMessage", memo.StatusMessage ?? ""));
            command.Parameters.Add(new SqlParameter("WhenSubmitted", memo.WhenSubmitted));
            command.Parameters.Add(new SqlParameter("WhenSent", (object)memo.WhenSent ?? DBNull.Value));
            command.Parameters.Add(new SqlParameter("Label", memo.Label ?? ""));
            command.Parameters.Add(new SqlParameter("Message", memo.Message ?? ""));
            command.Parameters.Add(new SqlParameter("DigitalPostStatusMessage", memo.DigitalPostStatusMessage ?? ""));
            command.Parameters.Add(new SqlParameter("SenderSystem", (int)memo.SenderSystem));
            command.Parameters.Add(new SqlParameter("DigitalPostSettings_ID", memo.DigitalPostSettings_ID));
            await command.ExecuteNonQueryAsync();
        }
    }
}
