using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // Grades: whether the administrative system's grades are in the UMS database.
    public partial class Global_asax
    {
        /// <summary>Whether the UMS database holds the administrative system's grades (table Grades), read once.</summary>
        public static bool GradesTableExists
        {
            get
            {
                if (gradesTableExists == null)
                {
                    using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                    {
                        try
                        {
                            new SqlCommand("SELECT COUNT(*) FROM Grades WHERE 1 = 0", connection).ExecuteScalar();
                            gradesTableExists = true;
                        }
                        catch (SqlException)
                        {
                            gradesTableExists = false;
                        }
                    }
                }
                return gradesTableExists.Value;
            }
        }

        private static bool? gradesTableExists;
    }
}
