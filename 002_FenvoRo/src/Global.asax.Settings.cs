using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;

namespace FenvoRo
{
    // Settings the site's start loads beside the web sites: the Scrive eID hub's access token of each web site and the
    // mail accounts that are no domain's.
    public partial class Global_asax
    {
        /// <summary>
        /// Gives each web site the access token of the Scrive settings it uses (UMSWebGeneralSettings.ScriveSettings_ID), with
        /// which the MitID log-in calls the Scrive eID hub; a site without Scrive settings keeps an empty token.
        /// </summary>
        public static void LoadScriveSettings(List<WebSettings> sites)
        {
            using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlDataReader reader = new SqlCommand(@"
Select UMSWebGeneralSettings.ID, ScriveSettings.ID As ScriveSettings_ID, ScriveSettings.AccessToken
From UMSWebGeneralSettings
Join ScriveSettings On ScriveSettings.ID = UMSWebGeneralSettings.ScriveSettings_ID
", connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    foreach (WebSettings site in sites.Where(x => x.UMSWebGeneralSettings_ID == (int)reader["ID"]))
                    {
                        site.ScriveSettings_ID = (int)reader["ScriveSettings_ID"];
                        site.Scrive_AccessToken = Convert.ToString(reader["AccessToken"]);
                    }
                }
            }
        }

        /// <summary>The mail accounts (MailAccounts), which no domain's service account holds: mail not sent through a domain's account goes through these.</summary>
        public static List<MailAccount> LoadMailAccounts()
        {
            var accounts = new List<MailAccount>();
            using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlDataReader reader = new SqlCommand("Select ID, MailServer, MailServerUserName, MailServerPassword, MailAccountFrom From MailAccounts Order By ID", connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    accounts.Add(new MailAccount
                    {
                        ID = (int)reader["ID"],
                        MailServer = Convert.ToString(reader["MailServer"]),
                        MailServerUserName = Convert.ToString(reader["MailServerUserName"]),
                        MailServerPassword = Convert.ToString(reader["MailServerPassword"]),
                        MailAccountFrom = Convert.ToString(reader["MailAccountFrom"])
                    });
                }
            }
            return accounts;
        }
    }
}
