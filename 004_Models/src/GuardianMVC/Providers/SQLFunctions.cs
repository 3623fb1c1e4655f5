/*
 * Supplies the guardian database's connection string and opens connections to it; the caller gets
 * an already open connection and must dispose it.
 */
using System;
using System.Configuration;
using Microsoft.Data.SqlClient;

namespace GuardianMVC.Providers
{
    public static class SQLFunctions
    {
        private static string connectionString;

        /// <summary>The guardian database: the connection string "Guardian" of Web.config unless set.</summary>
        public static string ConnectionString
        {
            get
            {
                // Without a set string, Web.config is read on every get; |DataDirectory| becomes
                // the AppDomain's DataDirectory value, or App_Data if unset, plus a slash.
                return connectionString ?? ConfigurationManager.ConnectionStrings["Guardian"].ConnectionString
                    .Replace("|DataDirectory|", (AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? "App_Data") + "/");
            }
            set { connectionString = value; }
        }

        public static SqlConnection Connect()
        {
            var connection = new SqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
