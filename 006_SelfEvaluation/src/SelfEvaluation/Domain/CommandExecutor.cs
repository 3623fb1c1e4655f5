/*
 * Runs a command object that returns nothing. It gives the object an empty SqlCommand on a newly
 * opened SelfEvalDb connection, which is disposed once the command's Execute returns.
 */
using Microsoft.Data.SqlClient;
using System.Configuration;

namespace SelfEvaluation.Domain
{
    public class CommandExecutor
    {
        public static void Execute(ICommand query)
        {
            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(string.Empty, sqlConnection))
                {
                    query.Execute(sqlCommand);
                }
            }
        }
    }
}
