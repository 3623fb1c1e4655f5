/*
 * Runs parameterized SQL for the guardian site and keeps the signed-in user in the forms log-in
 * ticket. Every query path goes through Command, which turns an anonymous object's properties into
 * parameters, and each call opens and disposes its own connection. GetUser first tries the user
 * that SerializeUserCookie serialized into the ticket's UserData and falls back to the database,
 * so the two must agree on the User shape.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Security;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using GuardianMVC.Models;
using GuardianMVC.Providers;
using GuardianWeb.Properties;
using Microsoft.Data.SqlClient;

namespace GuardianMVC.Utils
{
    public static class SqlUtil
    {
        /// <summary>The signed-in user, as the log-in ticket holds it (read from the database if it holds no user).</summary>
        public static User GetUser(Controller controller)
        {
            var name = controller.User.Identity.Name;
            // The ticket copy is used only when it deserializes and its Username equals the
            // identity name; an empty UserData, a null result or a mismatch all fall through to
            // the database lookup.
            if (controller.User.Identity is FormsIdentity identity && !string.IsNullOrEmpty(identity.Ticket.UserData))
            {
                var user = new JavaScriptSerializer().Deserialize<User>(identity.Ticket.UserData);
                if (user != null && user.Username == name)
                {
                    return user;
                }
            }
            return GetUser(controller, name);
        }

        /// <summary>A guardian user by user name; null when there is none.</summary>
        public static User GetUser(Controller controller, string username)
        {
            // Only the first row is mapped; a NULL LanguageID gives the enum's default and a NULL
            // IsAdmin gives false, while NULL text columns become empty strings through ToString.
            return ReadSql(Resources.GetUser, new { UserName = username }, reader =>
            {
                if (!reader.Read())
                {
                    return null;
                }
                return new User
                {
                    ID = (int)reader["ID"],
                    Username = reader["UserName"].ToString(),
                    GivenName = reader["GivenName"].ToString(),
                    SurName = reader["SurName"].ToString(),
                    Email = reader["Email"].ToString(),
                    MobilePhone = reader["MobilePhone"].ToString(),
                    LanguageID = reader["LanguageID"] == DBNull.Value ? default(LanguageTypes) : (LanguageTypes)reader["LanguageID"],
                    Comment = reader["Comment"].ToString(),
                    IsAdmin = reader["IsAdmin"] != DBNull.Value && (bool)reader["IsAdmin"],
                };
            });
        }

        public static void ReadSql(string sql, object parameters, Action<SqlDataReader> read)
        {
            // Adapts the void callback to the generic overload, whose null result is discarded.
            ReadSql<object>(sql, parameters, reader =>
            {
                read(reader);
                return null;
            });
        }

        /// <summary>Runs the query with the object's properties as its parameters and hands the reader on.</summary>
        public static T ReadSql<T>(string sql, object parameters, Func<SqlDataReader, T> read)
        {
            // Connection, command and reader are disposed as soon as read returns, so read must
            // copy out everything it needs rather than keep the reader.
            using (var conn = SQLFunctions.Connect())
            using (var cmd = Command(sql, parameters, conn))
            using (var reader = cmd.ExecuteReader())
            {
                return read(reader);
            }
        }

        /// <summary>Runs the batch and returns every result set.</summary>
        public static DataSet ReadSqlDataset(string sql, object parameters)
        {
            using (var conn = SQLFunctions.Connect())
            using (var cmd = Command(sql, parameters, conn))
            {
                return SqlHandler.FillDataSet(cmd);
            }
        }

        /// <summary>Runs the statement and returns the number of rows it touched.</summary>
        public static int ExecuteSql(string sql, object parameters)
        {
            using (var conn = SQLFunctions.Connect())
            using (var cmd = Command(sql, parameters, conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private static SqlCommand Command(string sql, object parameters, SqlConnection conn)
        {
            var cmd = new SqlCommand(sql, conn);
            // Each public property of the parameters object becomes @Name, with null sent as
            // DBNull; for example new { UserName = "x", Id = (int?)null } adds @UserName = "x" and
            // @Id = NULL.
            foreach (var property in parameters.GetType().GetProperties())
            {
                cmd.Parameters.AddWithValue("@" + property.Name, property.GetValue(parameters) ?? DBNull.Value);
            }
            return cmd;
        }

        public static void SerializeUserCookie(Controller controller, string username)
        {
            SerializeUserCookie(controller, GetUser(controller, username));
        }

        /// <summary>Puts the user's details in the log-in ticket, so later pages read them from there.</summary>
        public static void SerializeUserCookie(Controller controller, User user)
        {
            // Version 1, non-persistent ticket valid for FormsAuthentication.Timeout from now; the
            // JSON in UserData is what the ticket branch of GetUser reads back.
            var ticket = new FormsAuthenticationTicket(1, user.Username, DateTime.Now, DateTime.Now.Add(FormsAuthentication.Timeout), false,
                new JavaScriptSerializer().Serialize(user), FormsAuthentication.FormsCookiePath);
            var cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket))
            {
                HttpOnly = true,
                Path = FormsAuthentication.FormsCookiePath,
            };
            // Set replaces any forms cookie already in the response instead of adding a second
            // one.
            controller.Response.Cookies.Set(cookie);
        }
    }
}
