/*
 * Streams the CV file stored on one response as a download, named by the response's CvFileName.
 * When no CV is stored it writes a plain-text notice with the default status, not a 404 as the
 * attachment handler does.
 */
using System;
using System.Web;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation
{
    public class CvFileDownload : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            int? responseId = context.Request.QueryString.ToNullableInt("responseId");

            ResponseRepository rep = new ResponseRepository();

            // responseId must be present; .Value throws on null.
            var response = rep.GetById(responseId.Value);

            if (response.CvFile == null)
            {
                context.Response.ContentType = "text/plain";
                context.Response.Write("No CV uploaded for this response.");
            }
            else
            {
                context.Response.Clear();
                context.Response.Buffer = true;

                // NoCache keeps browsers and proxies from reusing an earlier copy of the file.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + response.CvFileName + "\"");
                context.Response.AddHeader("Content-Length", response.CvFile.Data.Length.ToString());
                context.Response.ContentType = response.CvFile.Type;

                context.Response.BinaryWrite(response.CvFile.Data);
                context.Response.Flush();
                context.Response.End();
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
