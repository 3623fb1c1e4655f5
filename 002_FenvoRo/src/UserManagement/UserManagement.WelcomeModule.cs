using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    public partial class UserManagement
    {
        public partial class MergeLetterOptions
        {
            /// <summary>The text is handed back with its tags when the user is not found (else an empty text).</summary>
            public bool ReturnLetterIfUserNotFound { get; set; }
        }

        /// <summary>
        /// A text (a welcome portal page) with each [Column] tag replaced by the first user's value of that column of
        /// Students. The flags and texts after the user names change nothing here. A tag that is no column stays.
        /// </summary>
        public async Task<string> ReplaceVariablesTags(string html, string[] userNames, string text3, string text4, bool option5, bool option6,
            bool option7, bool option8, string text9, SortOrder sortOrder, int languageID, MergeLetterOptions options)
        {
            options = options ?? new MergeLetterOptions();
            var users = new DataTable();
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Students.*, SLI.GivenName, SLI.SurName From Students Left Join SLI On (SLI.ID = Students.SLI_ID) Where Studienr = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userNames?.FirstOrDefault() ?? "");
                new SqlDataAdapter(command).Fill(users);
            }
            if (users.Rows.Count == 0)
                return options.ReturnLetterIfUserNotFound ? html : "";
            DataRow user = users.Rows[0];
            return Regex.Replace(html ?? "", @"\[(\w+)\]", tag => users.Columns.Contains(tag.Groups[1].Value)
                ? System.Web.HttpUtility.HtmlEncode(Convert.ToString(user[tag.Groups[1].Value])) : tag.Value);
        }
    }
}
