using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELDANOR;
using ELDANOR.Common;
using FenvoRo.Scrive.Models;

namespace FenvoRo.Scrive
{
    /// <summary>
    /// The Scrive eID hub of a web site (WebSettings.Scrive_Enviroment: 1 = production, else the test bed; the setting
    /// ScriveHubAddress, when given, names the hub instead) reached with the site's access token: starts the MitID log-in
    /// transactions that the log-in page sends the user to, and reads them back.
    /// </summary>
    public partial class ScriveService
    {
        private readonly HttpClient client;

        public ScriveService(int enviroment, string accessToken)
        {
            client = new HttpClient { BaseAddress = new Uri(!string.IsNullOrEmpty(HubAddress) ? HubAddress : enviroment == 1 ? "https://eid.scrive.com/" : "https://testbed-eid.scrive.com/") };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        /// <summary>Starts a MitID (or MitID Erhverv) log-in; the hub sends the user back to this site's Scrive page.</summary>
        public async Task<NewTransaction> StartMitIDTransaction(UMSPrograms program, LanguageCodes languageCode, bool employeeLogin)
        {
            var request = HttpContext.Current.Request;
            var body = new JObject
            {
                ["redirectUrl"] = "https://" + request.ServerVariables["HTTP_HOST"] + "/ELDANOR_web/Scrive.aspx?program=" + (int)program + "&employee=" + employeeLogin,
                ["provider"] = "dkMitID",
                ["method"] = "auth",
                ["providerParameters"] = new JObject
                {
                    ["auth"] = new JObject
                    {
                        ["dkMitID"] = new JObject
                        {
                            ["action"] = "LogOn",
                            ["language"] = languageCode == LanguageCodes.da ? "da" : "en",
                            ["level"] = "Substantial"
                        }
                    }
                }
            };
            using (var response = await client.PostAsync("api/v1/transaction/new", new StringContent(body.ToString(), Encoding.UTF8, "application/json")))
            {
                string json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new UMSException("Scrive: " + (int)response.StatusCode + " " + json, UMSExceptionCode.DoLoginFail);
                }
                var transaction = JsonConvert.DeserializeObject<NewTransaction>(json);
                // the Scrive page finds the request again when the hub sends the user back
                await FenvoRo.Global_asax.ScriveTransactionsService_RequestList.AddRequest(transaction.Id,
                    program == UMSPrograms.Login ? ELDANORPrograms.Login : ELDANORPrograms.MobileAppAPI, Provider.MitID, languageCode, employeeLogin);
                return transaction;
            }
        }
    }
}
