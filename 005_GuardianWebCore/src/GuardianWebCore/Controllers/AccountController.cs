/*
 * Handles the cookie-authenticated log-in page. The GET action shows the form with a logo and the
 * return address. The POST action checks the user name and password against the user's database
 * row, and on success passes the user read by SqlUtil.GetUser to SqlUtil.SerializeUserCookie
 * before redirecting. A stored password may be in plain text or held as a salt and key;
 * IsLoginOkay checks both forms through PasswordUtil and rewrites a plain one as a salted key.
 * LogOff signs out of the cookie scheme and returns to the form.
 */
using System;
using System.Threading.Tasks;
using GuardianWebCore.Models;
using GuardianWebCore.Properties;
using GuardianWebCore.Utils;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace GuardianWebCore.Controllers
{
    /// <summary>The log-in page the cookie authentication sends anonymous users to.</summary>
    public class AccountController : Controller
    {
        public ActionResult Login(string returnUrl)
        {
            // Any failure reading the first web setting's logo, such as an empty settings list, is
            // logged and the form still renders without a logo.
            try
            {
                ViewBag.Logo = Settings.WebSettings[0].LogoFileName;
            }
            catch (Exception ex)
            {
                LogUtil.Write2Log(string.Join(",", ex), LogLevel.Information);
            }
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        public async Task<ActionResult> Login(User model, string returnUrl)
        {
            return await LoginUser(model, returnUrl);
        }

        async Task<ActionResult> LoginUser(User model, string returnUrl)
        {
            // If either field is missing, the user goes back to the form with a message in
            // TempData, which survives the redirect for one read.
            if (string.IsNullOrEmpty(model.Username) || string.IsNullOrEmpty(model.Password))
            {
                TempData["WrongLogin"] = "Indtast brugernavn og password, prøv igen.";
                return RedirectToAction("Login");
            }

            var username = model.Username;
            // Only the password is trimmed; the user name is looked up as typed.
            var password = model.Password.Trim();

            if (await IsLoginOkay(username, password))
            {
                SqlUtil.SerializeUserCookie(this, await SqlUtil.GetUser(this, username));
                // A return address is followed only if it passes IsReturnUrlValid; anything else
                // lands on Home/Index.
                if (IsReturnUrlValid(returnUrl))
                {
                    return Redirect(returnUrl);
                }
                return RedirectToAction("Index", "Home");
            }

            TempData["WrongLogin"] = "Indtastet oplysninger kunne ikke findes i systemet, prøv igen.";
            return RedirectToAction("Login");
        }

        Task<bool> IsLoginOkay(string username, string password)
        {
            // The callback's bool becomes the task's result, and no row for the user name gives
            // false.
            return SqlUtil.ReadSql(Resources.GetUser, new { UserName = username }, reader =>
            {
                if (reader.HasRows)
                {
                    reader.Read();

                    if (reader["Password"] != DBNull.Value && reader["Password"].ToString() != "")
                    {
                        // a password still kept in plain text is checked and then kept as the salted key only
                        var keyAndSalt = PasswordUtil.GenerateKeyAndSalt(reader["Password"].ToString());
                        if (!PasswordUtil.IsPasswordValid(password, keyAndSalt.key, keyAndSalt.salt))
                        {
                            return false;
                        }
                        // Runs only after the entered password has matched, and blocks inside the
                        // reader callback until ResetPassword has written the new key and salt.
                        SqlUtil.ReadSql(Resources.ResetPassword, new { UserName = username, Key = keyAndSalt.key, Salt = keyAndSalt.salt }, _ => { }).GetAwaiter().GetResult();
                        return true;
                    }
                    else
                    {
                        var salt = PasswordUtil.SaltBuffer;
                        var key = PasswordUtil.KeyBuffer;
                        // Columns 2 and 3 of the GetUser result are read by position as salt and
                        // key. SaltBuffer and KeyBuffer return new 16- and 32-byte arrays on each
                        // call, and their sizes set how many bytes are read.
                        reader.GetBytes(2, 0, salt, 0, salt.Length);
                        reader.GetBytes(3, 0, key, 0, key.Length);
                        return PasswordUtil.IsPasswordValid(password, key, salt);
                    }
                }
                else
                {
                    return false;
                }
            });
        }

        bool IsReturnUrlValid(string returnUrl)
        {
            // For example, "/Home/Edit" passes and "/" alone is too short. "//host" and "/\host"
            // are also refused by the prefix checks.
            return Url.IsLocalUrl(returnUrl) && returnUrl.Length > 1 && returnUrl.StartsWith("/")
                    && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\");
        }

        public async Task<ActionResult> LogOff()
        {
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return RedirectToAction("Login");
        }
    }
}
