/*
 * Takes a base64url-encoded message from a caller with a valid token and writes it as a warning
 * entry, cutting overly long text. Any failure, including token decoding, is logged as an entry of
 * its own and not reported to the caller.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Controllers
{
    public class DebugController : ApiController
    {
        public async Task CreateLog(string logMessage)
        {
             using (SqlConnection sqlConnection = await ControllerBase.GetSqlConnectionAsync())
             {
                 try
                 {
                     FenvoRo.Models.TokenManager.DecodeToken(sqlConnection, Request);

                     logMessage = ControllerBase.Base64UrlDecode(logMessage);

                     // Messages of 32766 characters or more are cut to their first 32000
                     // characters before being written.
                     if (logMessage.Length < 32766)
                     {
                         ControllerBase.WriteEntry("(AppService Log) ", logMessage, EventLogEntryType.Warning);
                     }
                     else
                     {
                         ControllerBase.WriteEntry("(AppService Log) ", logMessage.Substring(0, 32000), EventLogEntryType.Warning);
                     }
                 }
                 catch (Exception e)
                 {
                     ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                 }
             }
        }
    }
}
