/*
 * Holds the question languages fetched from the server (or the sample file in debug) and the one
 * selected, raising OnChange after each load or selection. SelectLanguage can only find a language
 * after LoadLanguagesAsync has filled the list, and a null answer leaves the list empty with
 * nothing selected.
 */
using System.Net.Http.Json;
using ConsentModule.Models;

namespace ConsentModule.Managers
{
    public class LanguageManager
    {
        private readonly HttpClient http;

        public LanguageManager(HttpClient http)
        {
            this.http = http;
        }

        public List<LanguageModel> Languages { get; private set; } = new();
        public LanguageModel? SelectedLanguage { get; private set; }
        public event Action? OnChange;

        /// <summary>
        /// Loads the languages the questions are written in; the first one listed (the user's own) is selected.
        /// </summary>
        public async Task LoadLanguagesAsync(bool debug)
        {
            Languages = await http.GetFromJsonAsync<List<LanguageModel>>(debug ? "sample-data/languages.json" : "api/GetLanguages") ?? new();
            SelectedLanguage = Languages.FirstOrDefault();
            OnChange?.Invoke();
        }

        public void SelectLanguage(int lcid)
        {
            // An lcid missing from Languages keeps the current selection, yet OnChange still
            // fires.
            SelectedLanguage = Languages.FirstOrDefault(x => x.LCID == lcid) ?? SelectedLanguage;
            OnChange?.Invoke();
        }
    }
}
