using System.Net.Http.Json;
using Blazored.LocalStorage;
using ConsentModule.Models;

namespace ConsentModule.Managers
{
    public class UserAccessManager
    {
        private readonly HttpClient http;
        private readonly ILocalStorageService localStorage;

        public UserAccessManager(HttpClient http, ILocalStorageService localStorage)
        {
            this.http = http;
            this.localStorage = localStorage;
        }

        public string? Token { get; set; }
        public AccessLevel UserAccessLevel { get; set; }

        /// <summary>
        /// Reads the UMS token from local storage, sends it with every request and asks the server for the user's access level.
        /// </summary>
        public async Task LoadUserAccessLevelAsync()
        {
            Token = await localStorage.GetItemAsStringAsync("ums-consent-token");

            if (!string.IsNullOrEmpty(Token) && !http.DefaultRequestHeaders.Contains("Ums-Token"))
            {
                http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", Token);
                http.DefaultRequestHeaders.Add("Ums-Token", Token);
            }

            UserAccessLevel = await http.GetFromJsonAsync<AccessLevel>("api/GetUserInfo");
        }
    }
}
