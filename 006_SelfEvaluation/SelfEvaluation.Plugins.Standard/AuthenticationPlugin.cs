/*
 * Decides whether a login and password match an entry in the password file, whether the current
 * session holds a logged-in user, and whether a user has a department and a configured role.
 * IsValidUser resolves the file through PasswordFilePath, finds the login's line and recomputes
 * its PBKDF2 hash from the given password.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Hosting;
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// Checks a login and password against the password file named by the PasswordFile setting: one line per user,
    /// "login:iterations:salt:hash" with a PBKDF2 (HMAC-SHA1) hash, salt and hash in base64.
    /// </summary>
    public class AuthenticationPlugin : IAuthenticationPlugin
    {
        public bool IsAuthenticated()
        {
            // A session counts as logged in only while its "UserLogin" entry is set; with no
            // request or no session the answer is false.
            return HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["UserLogin"] != null;
        }

        public bool IsValidUser(string login, string password)
        {
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            var path = PasswordFilePath();
            if (path == null || !File.Exists(path))
            {
                return false;
            }

            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(':');
                // Lines without exactly four fields are skipped, and the login match ignores case,
                // so "Ann" finds a line for "ann".
                if (parts.Length != 4 || !string.Equals(parts[0], login, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var expected = Convert.FromBase64String(parts[3]);
                // Iterations come from the second field and salt from the third; the first
                // matching line settles the result, so a later line for the same login is never
                // read.
                using (var pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(parts[2]), int.Parse(parts[1])))
                {
                    var actual = pbkdf2.GetBytes(expected.Length);
                    // Every byte pair is XORed and all results must be zero, so the whole hash is
                    // walked instead of stopping at the first difference.
                    return actual.Length == expected.Length && actual.Zip(expected, (a, b) => a ^ b).All(x => x == 0);
                }
            }

            return false;
        }

        // the site can place the user: a department and a role that the role settings know
        public bool HasValidConfiguration(User user)
        {
            return user != null && user.Department != null && !string.IsNullOrEmpty(user.UserType)
                && RoleSettings.Current.Roles.Cast<Role>().Any(r => r.Name == user.UserType);
        }

        private static string PasswordFilePath()
        {
            var setting = ConfigurationManager.AppSettings["PasswordFile"];
            if (string.IsNullOrEmpty(setting))
            {
                return null;
            }

            // A "~" path is mapped through the hosting environment, then through the current
            // request's server; any other value is used as it stands.
            return setting.StartsWith("~") ? HostingEnvironment.MapPath(setting) ?? HttpContext.Current.Server.MapPath(setting) : setting;
        }
    }
}
