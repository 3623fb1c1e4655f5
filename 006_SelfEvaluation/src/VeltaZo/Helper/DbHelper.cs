/*
 * Returns the SelfEvalDb connection string from the application's configuration file.
 */
namespace SelfEvaluation.Helpers;

using System.Configuration;

public class DbHelper
{
    public static string ConnectionString()
    {
        return ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString;
    }
}
