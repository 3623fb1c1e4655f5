/*
 * Starts the Blazor WebAssembly client: it registers an HttpClient on the host's base address,
 * local storage, localization and the three managers, builds the host, then loads the user's
 * access level (skipped in debug) and the language list before running.
 */
using Blazored.LocalStorage;
using ConsentModule;
using ConsentModule.Managers;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddBlazoredLocalStorage();
builder.Services.AddLocalization();
builder.Services.AddScoped<LanguageManager>();
builder.Services.AddScoped<NotificationManager>();
builder.Services.AddScoped<UserAccessManager>();

var host = builder.Build();

// In debug mode the pages read the sample data under wwwroot/sample-data instead of the server's api/.
var debug = Convert.ToBoolean(builder.Configuration["debug"]);
if (!debug)
{
    // Runs before the language load so the token headers it adds are already on the HttpClient
    // that LanguageManager then uses.
    await host.Services.GetRequiredService<UserAccessManager>().LoadUserAccessLevelAsync();
}
await host.Services.GetRequiredService<LanguageManager>().LoadLanguagesAsync(debug);

await host.RunAsync();
