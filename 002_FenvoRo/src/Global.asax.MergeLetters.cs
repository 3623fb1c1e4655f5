using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    // Merge letters: the recipients of the users and activities chosen in a search, the letters made for them, printed,
    // mailed or exported as CSV.
    public partial class Global_asax
    {
        /// <summary>
        /// Fills the recipient list with the users and activities chosen (their user name, name and type, the domain and
        /// private mail of a user, where the list has those columns); the choice of future participants, where the page has one,
        /// is offered only when an activity is chosen.
        /// </summary>
        public static async Task MakeRecipientList(UserVariables userVariables, DataTable selected, DataTable recipients, CheckBox includeFuture)
        {
            if (includeFuture != null)
                includeFuture.Visible = false;
            if (selected == null || recipients == null)
                return;

            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                foreach (DataRow row in selected.Rows)
                {
                    string userName = Convert.ToString(row["UserName"]);
                    if (Convert.ToString(row["Type"]) == "A" && includeFuture != null)
                        includeFuture.Visible = true;
                    if (recipients.Rows.Cast<DataRow>().Any(r => Convert.ToString(r["UserName"]) == userName && Convert.ToString(r["Type"]) == Convert.ToString(row["Type"])))
                        continue;

                    DataRow recipient = recipients.NewRow();
                    recipient["UserName"] = userName;
                    recipient["Name"] = selected.Columns.Contains("Name") ? row["Name"] : userName;
                    recipient["Type"] = row["Type"];
                    if (Convert.ToString(row["Type"]) == "A")
                    {
                        if (includeFuture != null)
                            includeFuture.Visible = true;
                    }
                    else if (recipients.Columns.Contains("Domain") && recipients.Columns.Contains("PrivateMail"))
                    {
                        var command = new SqlCommand("Select Top 1 UserDomain, IsNull(PrivateMail, '') As PrivateMail From Students Where Studienr = @UserName", connection);
                        command.Parameters.AddWithValue("@UserName", userName);
                        using (var reader = await command.ExecuteReaderAsync())
                        {
                            if (reader.Read())
                            {
                                recipient["Domain"] = reader["UserDomain"];
                                recipient["PrivateMail"] = reader["PrivateMail"];
                            }
                        }
                    }
                    recipients.Rows.Add(recipient);
                }
            }
        }

        /// <summary>The id of the merge letter (ActivitiesWebMergeLists) of the description and kind; 0 when there is none.</summary>
        public static async Task<int> GetActivitiesWebMergeListID(string description, int entryType)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 ID From ActivitiesWebMergeLists Where Description = @Description And EntryType = @EntryType", connection);
                command.Parameters.AddWithValue("@Description", description ?? "");
                command.Parameters.AddWithValue("@EntryType", entryType);
                return Convert.ToInt32(await command.ExecuteScalarAsync() ?? 0);
            }
        }

        /// <summary>The merge letter made for the users named or the activity's participants, to print or export.</summary>
        public static async Task<string> PrintMergeList(UserVariables userVariables, Page page, string[] userNames, int mergeListID, string activity, bool option6,
            bool includeFuture, bool csvExport, SortOrder sortOrder, UserManagement.UserManagement.MergeLetterOptions options)
        {
            return await userManagement.GenerateWelcomeLetterV2(userNames, mergeListID, activity, includeFuture, csvExport, false, false, false,
                (int)userVariables.LanguageID, "", "", sortOrder, options);
        }

        /// <summary>
        /// Mails the merge letter made for the users named or the activity's participants to the address given, or to the user
        /// logged in when none is given, from the site's mail account (Table_DatabaseInformation.GlobalMailAddress).
        /// </summary>
        public static async Task MailMergeList(string absolutePath, UserVariables userVariables, string[] userNames, int mergeListID, string subject, string activity,
            string mailAddress, bool includeFuture, bool csvExport, SortOrder sortOrder, UserManagement.UserManagement.MergeLetterOptions options)
        {
            string letter = await PrintMergeList(userVariables, null, userNames, mergeListID, activity, false, includeFuture, csvExport, sortOrder, options);
            if (string.IsNullOrWhiteSpace(mailAddress))
                mailAddress = GetEMailFromAD(absolutePath, userVariables, userVariables.UserName, userVariables.Domain);
            if (string.IsNullOrWhiteSpace(letter) || string.IsNullOrWhiteSpace(mailAddress))
            {
                objEventLog?.WriteEntry("(" + absolutePath + ")(MailMergeList) " + userVariables.UserName + ": no letter or no mail address for merge letter " + mergeListID, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }

            ELDANOR.Common.MailAccount account;
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                account = userManagement.GetMailAccount(Convert.ToInt32(await new SqlCommand("Select Top 1 GlobalMailAddress From Table_DatabaseInformation", connection).ExecuteScalarAsync() ?? 0));
            }
            if (account == null)
                throw new Exception("The site has no mail account to send merge letters from");

            await userManagement.SendMailAsync(account.ID, account.MailAccountFrom, mailAddress, subject, csvExport ? Convert2CSVExport(letter) : letter, !csvExport);
        }

        /// <summary>The text of a merge letter made as CSV: a line per line break or paragraph, without the letter's markup and empty lines.</summary>
        public static string Convert2CSVExport(string html)
        {
            string text = Regex.Replace(html ?? "", @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return string.Join("\r\n", text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The letter with each picture it names by content id (src="cid:file", as a mail carries its pictures) given inline as
        /// base64 instead, read from the merge letters' picture folder (print/images); a picture not found is left as it is.
        /// </summary>
        public static string ReplaceCidPictureTagsInHTMLWithBase64(string html, List<string> userNames)
        {
            return Regex.Replace(html ?? "", @"src=([""'])cid:([^""']+)\1", match =>
            {
                string file = HostingPath("~/print/images/" + Path.GetFileName(match.Groups[2].Value));
                if (file == null || !File.Exists(file))
                    return match.Value;
                string type = Path.GetExtension(file).TrimStart('.').ToLowerInvariant();
                return "src=" + match.Groups[1].Value + "data:image/" + (type == "jpg" ? "jpeg" : type) + ";base64," + Convert.ToBase64String(File.ReadAllBytes(file)) + match.Groups[1].Value;
            });
        }

        private static string HostingPath(string virtualPath)
        {
            return System.Web.Hosting.HostingEnvironment.MapPath(virtualPath) ?? HttpContext.Current?.Server.MapPath(virtualPath);
        }
    }
}
