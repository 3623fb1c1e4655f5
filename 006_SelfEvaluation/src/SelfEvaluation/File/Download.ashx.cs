/*
 * Sends the CV file attached to a response as a download, after the same View-privilege check used
 * for field attachments. The download name comes from the response's CvFileName, while the bytes
 * and content type come from CvFile. A missing CV returns a plain-text message with the default
 * status rather than a 404.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation
{
    public class CvFileDownload : IHttpHandler, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            int? responseId = context.Request.QueryString.ToNullableInt("responseId");

            ResponseRepository rep = new ResponseRepository();

            var response = rep.GetById(responseId.Value);

            User currentUser = UserSession.Current.LoginUser;
            if (currentUser == null || !PluginLoader.GetPrivilegeManagerPlugin().GetUserPrivilegesForResponse(currentUser.AliasOrSelf, response).Has(ResponsePrivilege.View))
            {
                context.Response.Redirect("~/Error.aspx?errorKey=permissionError");
                return;
            }

            if (response.CvFile == null)
            {
                context.Response.ContentType = "text/plain";
                context.Response.Write("No CV uploaded for this response.");
            }
            else
            {
                context.Response.Clear();
                context.Response.Buffer = true;

                // No-cache keeps browsers and proxies from storing a file whose access is checked
                // per user.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + response.CvFileName + "\"");
                context.Response.AddHeader("Content-Length", response.CvFile.Data.Length.ToString());
                context.Response.ContentType = response.CvFile.Type;

                context.Response.BinaryWrite(response.CvFile.Data);
                context.Response.Flush();
                context.Response.End();
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
