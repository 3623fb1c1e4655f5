using System;
using System.ComponentModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELDANOR;
using ELDANOR.Common;
using FenvoRo.Scrive.Models;

namespace FenvoRo.Scrive
{
    public partial class ScriveService
    {
        /// <summary>The hub's address when the site names one (appSettings ScriveHubAddress), else empty.</summary>
        public static string HubAddress = System.Configuration.ConfigurationManager.AppSettings["ScriveHubAddress"];

        // The hub is asked on a pool thread while the page's request waits for the answer: under Mono's System.Web an await's
        // continuation in a page has no HttpContext.Current (ASP.NET's request context would give it one), and the Scrive
        // page logs the user in after these calls.
        private static Task<T> Answered<T>(Func<Task<T>> call) => Task.FromResult(Task.Run(call).GetAwaiter().GetResult());

        /// <summary>A transaction as the hub reads it back: its state and MitID's answer.</summary>
        public Task<Transaction> GetTransaction(Guid id) => Answered(() => ReadTransaction(id));

        /// <summary>Whether the civil registration number (CPR) is the one of the person who logged in with the transaction.</summary>
        public Task<bool> IsCprMatch(Guid id, string cpr) => Answered(() => MatchCpr(id, cpr));

        private async Task<Transaction> ReadTransaction(Guid id)
        {
            using (var response = await client.GetAsync("api/v1/transaction/" + id))
            {
                string json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new ELDANORException("Scrive: " + (int)response.StatusCode + " " + json, ELDANORExceptionCode.Transaction_RequestNotFound);
                }
                return JsonConvert.DeserializeObject<Transaction>(json);
            }
        }

        private async Task<bool> MatchCpr(Guid id, string cpr)
        {
            var body = new JObject { ["cpr"] = cpr };
            using (var response = await client.PostAsync("api/v1/transaction/" + id + "/cpr-match", new StringContent(body.ToString(), Encoding.UTF8, "application/json")))
            {
                string json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new ELDANORException("Scrive: " + (int)response.StatusCode + " " + json, ELDANORExceptionCode.Transaction_RequestNotFound);
                }
                return JObject.Parse(json).Value<bool>("match");
            }
        }

        /// <summary>The MitID user who completed the transaction.</summary>
        public static TransactionMitIdCompletionData GetMitIDFromTransaction(Transaction transaction) =>
            new TransactionMitIdCompletionData { UserId = transaction?.ProviderInfo?.DkMitID?.userId ?? throw new ELDANORException("Scrive: no MitID user", ELDANORExceptionCode.UnexpectedError) };
    }

    /// <summary>The texts enum values carry in their Description attribute.</summary>
    public static class EnumHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }
    }
}
