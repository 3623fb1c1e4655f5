/*
 * Starts the guardian web core site with MVC routes and cookie log-in, wires logging and the
 * database connection string, then loads the sites' settings before serving requests.
 */
using GuardianWebCore;
using GuardianWebCore.Providers;
using GuardianWebCore.Utils;
using Microsoft.AspNetCore.Authentication.Cookies;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options =>
    {
        options.LoginPath = "/Account/Login";
        options.LogoutPath = "/Account/LogOff";
    });

var app = builder.Build();

LogUtil.Logger = app.Logger;
SQLFunctions.ConnectionString = app.Configuration.GetConnectionString("Guardian");

// A failure here is logged and the site still starts.
try
{
    // the sites' settings and their licence; without them the pages that read them refuse with the reason
    await Settings.Load();
    await UserProvider.Initialize();
}
catch (Exception ex)
{
    app.Logger.LogError(ex, "The website settings could not be loaded: {Reason}", ex.Message);
}

app.UseRouting();
// Authentication must run before authorization so the cookie's user is known when access is
// checked.
app.UseAuthentication();
app.UseAuthorization();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();
