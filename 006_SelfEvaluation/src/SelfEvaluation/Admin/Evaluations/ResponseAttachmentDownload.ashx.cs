/*
 * Streams one uploaded file from a response field as a download. The response is loaded and the
 * View privilege is checked for the logged-in user before any field is looked up. If the field has
 * a file, it is written with its stored name, length and content type. A missing field or file
 * gives a plain-text 404.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation
{
    /// <summary>
    /// Read-only session state lets the handler read the login session without taking the session's
    /// write lock.
    /// </summary>
    public class ResponseAttachmentDownload : IHttpHandler, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            int? responseId = context.Request.QueryString.ToNullableInt("responseId");
            int? fieldId = context.Request.QueryString.ToNullableInt("fieldId");

            ResponseRepository rep = new ResponseRepository();

            Response response = rep.GetById(responseId.Value);

            User currentUser = UserSession.Current.LoginUser;
            if (currentUser == null || !PluginLoader.GetPrivilegeManagerPlugin().GetUserPrivilegesForResponse(currentUser.AliasOrSelf, response).Has(ResponsePrivilege.View))
            {
                context.Response.Redirect("~/Error.aspx?errorKey=permissionError");
                return;
            }

            ResponseValue rv = response.ResponseValues.FirstOrDefault(rv2 => rv2.Field.Id == fieldId);

            if (rv == null || rv.FileValue == null)
            {
                context.Response.ContentType = "text/plain";
                context.Response.StatusCode = 404;
                context.Response.Write("Attachment not found.");
            }
            else
            {
                context.Response.Clear();
                context.Response.Buffer = true;

                // No-cache keeps browsers and proxies from storing a file whose access is checked
                // per user.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + rv.FileValue.Filename + "\"");
                context.Response.AddHeader("Content-Length", rv.FileValue.Data.Length.ToString());
                context.Response.ContentType = rv.FileValue.Type;

                context.Response.BinaryWrite(rv.FileValue.Data);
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
