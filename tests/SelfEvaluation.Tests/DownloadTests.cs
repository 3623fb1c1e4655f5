/*
 * Stores a CV for a response in one request, then sends a second request to the download handler
 * without signing anyone in. The test checks that this request is redirected to the permission
 * error page and that none of the file's bytes reach the output.
 */
using System.IO;
using System.Text;
using System.Web;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Plugins.Standard;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void AStoredCvIsAddressedToItsDownloadWhichACallerNotLoggedInIsRefused()
        {
            int responseId;
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var response = Data.Response(session, Data.Evaluation(session, department), Data.User(session, "Faculty", department));
                session.Flush();
                // The stored file's URL addresses the download handler by response ID.
                var info = new FileStore().SaveCurriculumVitae(response, "cv.pdf", new MemoryStream(Encoding.ASCII.GetBytes("%PDF-cv")));
                Assert.EndsWith("File/Download.ashx?responseId=" + response.Id, info.Url);
                responseId = response.Id;
            }

            var output = new StringWriter();
            using (Site.Request("File/Download.ashx", "responseId=" + responseId, output))
            {
                var context = HttpContext.Current;
                // Response.Redirect ends the response by aborting the thread; ResetAbort lets the
                // test go on to its assertions.
                try
                {
                    new CvFileDownload().ProcessRequest(context);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    System.Threading.Thread.ResetAbort();
                }
                Assert.Equal("/Error.aspx?errorKey=permissionError", context.Response.RedirectLocation);
            }
            Assert.DoesNotContain("%PDF-cv", output.ToString());
        }
    }
}
