using System;
using System.Web;
using System.Web.SessionState;
using System.Security.Policy;
using ELDANOR.Data.Utilities;
using System.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Image handler (anonymous - no authentication required)
    /// </summary>
    public class GetImageAnonymous : IHttpAsyncHandler, IReadOnlySessionState
    {
        #region IHttpAsyncHandler Members

        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Begin asynchronous image processing
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            ImageHandler asynchTask = new ImageHandler(cb, context, extraData);
            asynchTask.StartAsyncWork();

            return asynchTask;
        }

        /// <summary>
        /// End asynchronous image processing
        /// </summary>
        public void EndProcessRequest(IAsyncResult result)
        {
        }

        /// <summary>
        /// Process synchronous image request (not used)
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
        }

        #endregion
    }
}
