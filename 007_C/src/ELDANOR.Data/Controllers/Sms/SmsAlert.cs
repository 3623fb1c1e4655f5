/*
 * Reads SMS alert data for the app: the alerts sent today, from the SMS log, and the alert
 * templates linked to locations. Every query filters on the SMSAlert entry type. Both template
 * methods share ReadTemplates, which builds one query and adds the location filter only when an id
 * is given.
 */
using System;
using System.Collections.Generic;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Models.Sms.Alert;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers.Sms
{
    /// <summary>The SMS alerts of the locations: their templates (SMSTemplates of entry type 3 joined to locations by
    /// LocationSMSAlerts) and the alerts sent today (the SMS log's alert entries).</summary>
    public static class SmsAlert
    {
        /// <summary>The alerts a web site has sent today, one per sender and text, the first sending's time, newest first.</summary>
        public static List<SmsAlertItem> GetActiveAlerts(SqlConnection connection, int webSiteId)
        {
            // Grouping by sender and text merges repeated sendings of one alert. The same text
            // sent by one user at 08:00 and 09:30 gives one item dated 08:00; different texts or
            // senders stay separate.
            var command = new SqlCommand(@"
Select SendFromUserName, Message, Min(WhenSubmitted) As WhenSubmitted
From SMSLog
Where
(EntryType = @EntryType)
And (UMSWebGeneralSettings_ID = @WebSiteID)
And (WhenSubmitted >= @Today)
Group By SendFromUserName, Message
Order By Min(WhenSubmitted) Desc", connection);
            command.Parameters.AddWithValue("@EntryType", (int)EntryTypes.SMSAlert);
            command.Parameters.AddWithValue("@WebSiteID", webSiteId);
            // DateTime.Today is local midnight, so "today" starts at the beginning of the server's
            // local day and earlier rows are left out.
            command.Parameters.AddWithValue("@Today", DateTime.Today);

            var alerts = new List<SmsAlertItem>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    alerts.Add(new SmsAlertItem
                    {
                        SendFromUsername = Convert.ToString(reader["SendFromUserName"]),
                        Message = Convert.ToString(reader["Message"]),
                        WhenSubmitted = Convert.ToDateTime(reader["WhenSubmitted"])
                    });
                }
            }
            return alerts;
        }

        /// <summary>The alert templates of every location (a template once per location that offers it).</summary>
        public static List<SmsAlertTemplateItem> GetSmsAlertTemplates(SqlConnection connection)
        {
            // A null location id leaves out the location filter, so a template linked to three
            // locations comes back three times, once per location.
            return ReadTemplates(connection, null);
        }

        /// <summary>The alert templates one location offers.</summary>
        public static List<SmsAlertTemplateItem> GetSmsAlertTemplateByLocation(SqlConnection connection, int locationSettingsId)
        {
            return ReadTemplates(connection, locationSettingsId);
        }

        private static List<SmsAlertTemplateItem> ReadTemplates(SqlConnection connection, int? locationSettingsId)
        {
            // The filter text and its parameter depend on the same HasValue check, so the query
            // never names @LocationSettingsID without that parameter being added.
            var command = new SqlCommand(@"
Select LocationSMSAlerts.LocationSettings_ID, SMSTemplates.ID, SMSTemplates.Description, SMSTemplates.TemplateText
From LocationSMSAlerts
Join SMSTemplates On LocationSMSAlerts.SMSTemplates_ID = SMSTemplates.ID
Where
(SMSTemplates.EntryType = @EntryType)
" + (locationSettingsId.HasValue ? "And (LocationSMSAlerts.LocationSettings_ID = @LocationSettingsID)" : "") + @"
Order By SMSTemplates.Description, LocationSMSAlerts.LocationSettings_ID", connection);
            command.Parameters.AddWithValue("@EntryType", (int)EntryTypes.SMSAlert);
            if (locationSettingsId.HasValue)
            {
                command.Parameters.AddWithValue("@LocationSettingsID", locationSettingsId.Value);
            }

            // Rows come ordered by description and then location, so the locations of one template
            // sit together.
            var templates = new List<SmsAlertTemplateItem>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    templates.Add(new SmsAlertTemplateItem
                    {
                        LocationSettingsId = Convert.ToInt32(reader["LocationSettings_ID"]),
                        SmsTemplateId = Convert.ToInt32(reader["ID"]),
                        Description = Convert.ToString(reader["Description"]),
                        TemplateText = Convert.ToString(reader["TemplateText"])
                    });
                }
            }
            return templates;
        }
    }
}
