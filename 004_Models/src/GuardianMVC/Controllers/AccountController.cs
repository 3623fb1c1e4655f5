/*
 * Handles sign-in, sign-out, profile viewing and editing, account creation and self-service
 * password reset for a forms-authenticated site. Both login entry points share one routine that
 * checks the password against the GetUser query, sets the forms auth cookie and stores user
 * details in a second cookie through SqlUtil. The profile actions load the current user through
 * SqlUtil and write changes back with the ResetPassword and ResetGivenName SQL resources. Every
 * outcome except a successful login or profile save goes back to the Login view, carrying its
 * message in TempData so it survives the redirect.
 */
using GuardianMVC.Models;
using GuardianMVC.Utils;
using GuardianWeb.Properties;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Security;
using ELDANOR;

namespace GuardianMVC.Controllers
{
    public class AccountController : Controller
    {
        public ActionResult Login()
        {
            try
            {
                // If WebSettings is empty or unreadable, the exception is logged to the
                // Application event log and the login page still renders, just without a logo; the
                // profile actions below have no such guard.
                ViewBag.Logo = Settings.WebSettings[0].LogoFileName;
            }
            catch (Exception ex)
            {
                using (System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog("Application"))
                {
                    eventLog.Source = "UMS Guardian";
                    eventLog.WriteEntry(string.Join(",", ex), EventLogEntryType.Information);
                }
            }
            return View();
        }
        [Authorize]
        public ActionResult ViewProfile()
        {
            ViewBag.Logo = Settings.WebSettings[0].LogoFileName;
            var user = SqlUtil.GetUser(this);
            ViewBag.User = user;
            ViewBag.OriginalUser = user;
            return View(user);
        }
        [Authorize]
        public ActionResult Edit()
        {
            ViewBag.Logo = Settings.WebSettings[0].LogoFileName;
            var user = SqlUtil.GetUser(this);
            ViewBag.User = user;
            ViewBag.OriginalUser = user;
            return View(user);
        }
        [Authorize]
        [HttpPost()]
        public ActionResult Edit(User model)
        {
            if (ModelState.IsValid)
            {
                // A blank or whitespace-only password leaves the stored one untouched, so the form
                // can change names alone.
                if (model.Password != null && model.Password.Trim() != "")
                {
                    var keyAndSalt = PasswordUtil.GenerateKeyAndSalt(model.Password);
                    SqlUtil.ExecuteSql(Resources.ResetPassword, new { UserName = SqlUtil.GetUser(this).Username, Key = keyAndSalt.key, Salt = keyAndSalt.salt });
                }
                // Sending only one name still writes both, because a missing name is stored as an
                // empty string.
                if (model.GivenName != null || model.SurName != null)
                {
                    SqlUtil.ExecuteSql(Resources.ResetGivenName, new { UserName = SqlUtil.GetUser(this).Username, GivenName = (model.GivenName ?? "").Trim(), Surname = (model.SurName ?? "").Trim() });
                    // Re-serializes the user cookie after the names are written, the same call
                    // made at login.
                    SqlUtil.SerializeUserCookie(this, SqlUtil.GetUser(this).Username);
                }
            }
            // Redirects even when ModelState is invalid, so a rejected form saves nothing and
            // shows no error.
            return RedirectToAction("ViewProfile");
        }

        public ActionResult LoginAction(User model, string returnUrl)
        {
            return LoginUser(model, returnUrl);
        }

        ActionResult LoginUser(User model, string returnUrl)
        {
            // Null and empty input get the same message, so the user cannot tell which check
            // failed.
            if (model.Username == null || model.Password == null)
            {
                TempData["WrongLogin"] = "Indtast brugernavn og password, prøv igen.";
                return RedirectToAction("Login");
            }

            if (model.Username == "" || model.Password == "")
            {
                TempData["WrongLogin"] = "Indtast brugernavn og password, prøv igen.";
                return RedirectToAction("Login");
            }

            var username = model.Username;
            // Only the password is trimmed, so " abc " matches "abc". A password of only spaces
            // passes the empty check above and is checked as "".
            var password = model.Password.Trim();

            if (IsLoginOkay(username, password))
            {
                // Auth.
                FormsAuthentication.SetAuthCookie(username, false);
                SqlUtil.SerializeUserCookie(this, username);
                if (IsReturnUrlValid(returnUrl))
                {
                    return Redirect(returnUrl);
                }
                return RedirectToAction("Index", "Home");
            }

            TempData["WrongLogin"] = "Indtastet oplysninger kunne ikke findes i systemet, prøv igen.";
            return RedirectToAction("Login");
        }

        bool IsLoginOkay(string username, string password)
        {
            // GetUser returns at most the first row read; no row means the login fails.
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
                        SqlUtil.ExecuteSql(Resources.ResetPassword, new { UserName = username, Key = keyAndSalt.key, Salt = keyAndSalt.salt });
                        return true;
                    }
                    else
                    {
                        // The salt and key are read by column position, 2 then 3, so the GetUser
                        // query must return them in that order. The buffer lengths decide how many
                        // bytes are read.
                        var salt = PasswordUtil.SaltBuffer;
                        var key = PasswordUtil.KeyBuffer;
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
            // "/home" passes, while "/", "//host" and "/\host" fail; the last two would be treated
            // by browsers as links to another host. A null or empty returnUrl fails IsLocalUrl, so
            // Length is never read on null.
            return Url.IsLocalUrl(returnUrl) && returnUrl.Length > 1 && returnUrl.StartsWith("/")
                    && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\");
        }

        [HttpPost()]
        public ActionResult Login(User model, string returnUrl)
        {
            return LoginUser(model, returnUrl);
        }

        [NoCache]
        public void LogOff()
        {
            // The session is cleared before the forms auth cookie is removed, and the browser is
            // then sent to the configured login page, which is why the action returns nothing.
            Session.Clear();
            FormsAuthentication.SignOut();
            FormsAuthentication.RedirectToLoginPage();
        }

        [HttpPost()]
        public async Task<ActionResult> Create(User model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    var user = UserManager.FindUser(model.Username);
                    // The user returned by FindUser is passed to CreateUser along with the typed
                    // username.
                    await UserManager.CreateUser(user, model.Username);
                    TempData["CreateSuccess"] = "Din pinkode er blevet sendt!";
                }
                catch (UMSException ex)
                {
                    switch (ex.ExceptionCode)
                    {
                        // Only missing phone or mail errors are shown to the user; every other
                        // UMSException code is rethrown.
                        case UMSExceptionCode.PhoneNotFound:
                        case UMSExceptionCode.MailNotFound: TempData["CreateError"] = ex.Message; break;
                        default: throw;
                    }
                }
            }
            else
            {
                TempData["CreateError"] = "Der er opstået en fejl. Prøv igen.";
            }
            return RedirectToAction("Login");
        }

        [HttpPost()]
        public async Task<ActionResult> ResetPassword(User model)
        {
            if (ModelState.IsValid)
            {
                // Only the username is required here; a null one is sent back with the login
                // prompt message.
                if (model.Username == null)
                {
                    TempData["WrongLogin"] = "Indtast brugernavn og password, prøv igen.";
                    return RedirectToAction("Login");
                }
                try
                {
                    await UserManager.ResetPassword(model.Username);
                    LogUtil.Write2Log("User reset own password = " + model.Username, EventLogEntryType.Information);
                    TempData["ResetSuccess"] = "Dit password er blevet nulstillet, din nye pinkode er blevet sendt!";
                }
                catch (Exception ex)
                {
                    LogUtil.Write2Log("User tried to reset own password = " + model.Username + Environment.NewLine + string.Join(",", ex), EventLogEntryType.Error);
                    // Every failure is logged first. Only an exception whose message is exactly
                    // "User not found" becomes a form error; anything else is rethrown.
                    if (ex.Message == "User not found")
                    {
                        TempData["ResetError"] = "Email eller telefonnummer blev ikke fundet i systemet. Prøv igen.";
                    }
                    else
                        throw;
                }
            }
            else
            {
                TempData["ResetError"] = "Der er opstået en fejl. Prøv igen.";
            }

            return RedirectToAction("Login");
        }
    }
}
