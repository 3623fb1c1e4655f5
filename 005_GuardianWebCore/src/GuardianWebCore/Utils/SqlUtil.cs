/*
 * Runs parameterized queries on the guardian database and keeps the signed-in user in the log-in
 * cookie. ReadSql opens a connection through SQLFunctions, binds the parameter object's properties
 * and passes the open reader to a callback. The reader, command and connection are disposed once
 * the callback returns. GetUser prefers the user JSON that SerializeUserCookie stores in the
 * UserData claim, and reads the database otherwise.
 */
using System;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using GuardianWebCore.Models;
using GuardianWebCore.Properties;
using GuardianWebCore.Providers;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;

namespace GuardianWebCore.Utils
{
    public static class SqlUtil
    {
        /// <summary>The signed-in user, as the log-in cookie holds it (read from the database if it holds no user).</summary>
        public static async Task<User> GetUser(Controller controller)
        {
            var userData = controller.User.FindFirst(ClaimTypes.UserData)?.Value;
            if (!string.IsNullOrEmpty(userData))
            {
                var user = JsonSerializer.Deserialize<User>(userData);
                // The cookie's copy is used only if its user name equals the identity's name; any
                // other claim falls through to the database read.
                if (user != null && user.Username == controller.User.Identity.Name)
                    return user;
            }
            return await GetUser(controller, controller.User.Identity.Name);
        }

        /// <summary>A guardian user by user name; null when there is none.</summary>
        public static async Task<User> GetUser(Controller controller, string username)
        {
            return await ReadSql(Resources.GetUser, new { UserName = username }, reader =>
            {
                // Only the first row is read; no row gives null. A NULL IsAdmin reads as false,
                // and NULL text columns become empty strings through ToString.
                if (!reader.Read())
                    return null;
                return new User
                {
                    ID = (int)reader["ID"],
                    Username = reader["UserName"].ToString(),
                    GivenName = reader["GivenName"].ToString(),
                    SurName = reader["SurName"].ToString(),
                    Email = reader["Email"].ToString(),
                    MobilePhone = reader["MobilePhone"].ToString(),
                    IsAdmin = reader["IsAdmin"] != DBNull.Value && (bool)reader["IsAdmin"],
                };
            });
        }

        public static async Task ReadSql(string sql, object parameters, Action<SqlDataReader> read)
        {
            // Wraps the callback so it returns null, and reuses the generic version.
            await ReadSql<object>(sql, parameters, reader =>
            {
                read(reader);
                return null;
            });
        }

        /// <summary>Runs the query with the object's properties as its parameters and hands the reader on.</summary>
        public static async Task<T> ReadSql<T>(string sql, object parameters, Func<SqlDataReader, T> read)
        {
            using (var conn = await SQLFunctions.Connect())
            using (var cmd = new SqlCommand(sql, conn))
            {
                // Each public property becomes a parameter named after it, so new { UserName =
                // name } binds @UserName. A null value is sent as SQL NULL, and parameters itself
                // must not be null.
                foreach (var property in parameters.GetType().GetProperties())
                {
                    cmd.Parameters.AddWithValue("@" + property.Name, property.GetValue(parameters) ?? DBNull.Value);
                }
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    // The callback runs while the reader is open; anything it returns that reads
                    // lazily would fail after disposal.
                    return read(reader);
                }
            }
        }

        /// <summary>Signs the user in again with the user's details in the log-in cookie, so later pages read them from there.</summary>
        public static void SerializeUserCookie(Controller controller, User user)
        {
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, user.Username),
                new Claim(ClaimTypes.UserData, JsonSerializer.Serialize(user)),
            }, CookieAuthenticationDefaults.AuthenticationScheme);
            var principal = new ClaimsPrincipal(identity);
            // The sign-in is waited on synchronously and writes the new cookie to the response.
            controller.HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal).GetAwaiter().GetResult();
            // Setting the request's user lets the rest of this request see the new claims, since
            // the cookie only comes back with later requests.
            controller.HttpContext.User = principal;
        }
    }
}
