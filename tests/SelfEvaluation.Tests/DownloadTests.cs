/*
 * Stores a CV for a new response through FileStore and checks the URL it is given. It then serves
 * the CV through the CV download handler, checking the content type, the file name in
 * Content-Disposition and the bytes written to the captured output. A last request asks the
 * attachment handler for a field with no attachment and expects 404.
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
        public void AStoredCvIsDownloadedAndAMissingAttachmentAnswers404()
        {
            int responseId;
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var response = Data.Response(session, Data.Evaluation(session, department), Data.User(session, "Faculty", department));
                session.Flush();
                // The stored file's URL points at the download handler with the response id as its
                // query.
                var info = new FileStore().SaveCurriculumVitae(response, "cv.pdf", new MemoryStream(Encoding.ASCII.GetBytes("%PDF-cv")));
                Assert.EndsWith("File/Download.ashx?responseId=" + response.Id, info.Url);
                responseId = response.Id;
            }

            var output = new StringWriter();
            // The StringWriter receives what the handler writes, so the file's bytes can be
            // checked afterwards.
            using (Site.Request("File/Download.ashx", "responseId=" + responseId, output))
            {
                var context = HttpContext.Current;
                try
                {
                    new CvFileDownload().ProcessRequest(context);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // If the handler ends the response by aborting the thread, ResetAbort cancels
                    // the abort so the assertions below still run.
                    System.Threading.Thread.ResetAbort();
                }
                Assert.Equal("application/pdf", context.Response.ContentType);
                Assert.Contains("cv.pdf", context.Response.Headers["Content-Disposition"] ?? string.Empty);
            }
            // Read after the request's using block has closed.
            Assert.Contains("%PDF-cv", output.ToString());

            // No field was ever made with id 999, so there is no attachment to serve.
            using (Site.Request("Admin/Evaluations/ResponseAttachmentDownload.ashx", "responseId=" + responseId + "&fieldId=999"))
            {
                new ResponseAttachmentDownload().ProcessRequest(HttpContext.Current);
                Assert.Equal(404, HttpContext.Current.Response.StatusCode);
            }
        }
    }
}
