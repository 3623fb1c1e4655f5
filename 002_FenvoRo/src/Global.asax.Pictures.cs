namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>A picture file's path (written with Windows' \) as this machine names it.</summary>
        public static string LocalPath(string path) =>
            System.IO.Path.DirectorySeparatorChar == '\\' || path == null ? path : path.Replace('\\', System.IO.Path.DirectorySeparatorChar);

        /// <summary>The user name of the user with the civil registration number (CPR); "" when none has it.</summary>
        public static async System.Threading.Tasks.Task<string> GetUsernameByCPR(string cpr)
        {
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new Microsoft.Data.SqlClient.SqlCommand("SELECT TOP 1 STUDIENR FROM Students WHERE cpr = @CPR AND IsNull(cpr, '') <> ''", connection);
                command.Parameters.AddWithValue("@CPR", cpr ?? "");
                return System.Convert.ToString(await command.ExecuteScalarAsync());
            }
        }
    }
}
