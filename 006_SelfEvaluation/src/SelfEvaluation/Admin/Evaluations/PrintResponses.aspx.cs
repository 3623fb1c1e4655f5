/*
 * Builds a zip of PDFs for a batch of evaluation responses and sends it as a download. OnPreInit
 * sends anonymous visitors to the login page. OnInit resolves the response ids, either from the
 * queue plugin's filtered query or from a comma-separated list, and loads the responses into a
 * field. OnLoad renders each response through the print page, converts the HTML to PDF and adds
 * the result to the archive. The archive is written directly and the response ended, so the page's
 * own markup is never sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using iTextSharp.text;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using SelfEvaluation.Configuration;
using Ionic.Zip;
using System.Web.Configuration;
using System.Configuration;

namespace SelfEvaluation
{
    public class PrintResponses : Page
    {
        protected PlaceHolder phPageContent;

        private User currentUser = null;
        /// <summary>
        /// Filled in OnInit and read in OnLoad, so it depends on that lifecycle order.
        /// </summary>
        private List<Response> responses = null;

        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;

            if (currentUser == null)
            {
                // Passes the current path and query so login can return here; Response.Redirect
                // ends the request, so OnInit does not run for anonymous users.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            int[] responseIds;

            // A year parameter selects the filtered-queue path; the other query values are passed
            // on as nullable filters.
            if (Request.QueryString["year"].IsNotNullOrEmpty())
            {
                int? evaluationYear = Request.QueryString["year"].ToNullableInt();
                int? departmentId = Request.QueryString["departmentId"].ToNullableInt();
                int? divisionId = Request.QueryString["divisionId"].ToNullableInt();
                string filter = Request.QueryString["nameFilter"];

                IQueuePlugin queuePlugin = PluginLoader.GetQueuePlugin();

                var queueItems = queuePlugin.GetSystemQueueItems(UserSession.Current.LoginUser, evaluationYear,
                    departmentId, divisionId, filter, new PagedQueryConfiguration());

                responseIds = queueItems.Select(sqi => Convert.ToInt32(sqi.ResponseId)).ToArray();
            }
            else
            {
                // Example: responseIds=4,,7 yields [4, 7] because empty entries are dropped; a
                // non-numeric entry makes Convert.ToInt32 throw FormatException.
                responseIds = Request.QueryString["responseIds"].Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToInt32(x)).ToArray();
            }

            ResponseRepository rep = new ResponseRepository();
            responses = rep.GetByIds(responseIds);
        }

        protected override void OnLoad(EventArgs e)
        {
            string tempStoragePath = System.Configuration.ConfigurationManager.AppSettings["TempPath"];

            using (var zip = new ZipFile())
            {
                //Process to print each record, convert to PDF and add to zip

                foreach (var response in responses)
                {
                    
                    // Server.Execute runs the print page inside this request and captures its HTML
                    // in this writer instead of the response output.
                    var stringWriter = new System.IO.StringWriter();

                    string pageUrl = string.Format("PrintResponse.aspx?mode=debug&responseId={0}", response.Id);

                    // Execute the page. 
                    System.Web.HttpContext.Current.Server.Execute(pageUrl, stringWriter);

                    ExpertPdf.HtmlToPdf.PdfConverter pdfConverter = new ExpertPdf.HtmlToPdf.PdfConverter();

                    if (System.Web.Configuration.WebConfigurationManager.AppSettings["ExpertPdfLicenseKey"].IsNotNullOrEmpty())
                    {
                        pdfConverter.LicenseKey = System.Web.Configuration.WebConfigurationManager.AppSettings["ExpertPdfLicenseKey"];
                    }

                    pdfConverter.PdfDocumentOptions.TopMargin = 36;
                    pdfConverter.PdfDocumentOptions.RightMargin = 36;
                    pdfConverter.PdfDocumentOptions.BottomMargin = 36;
                    pdfConverter.PdfDocumentOptions.LeftMargin = 36;
                    pdfConverter.PdfDocumentOptions.JpegCompressionEnabled = false;
                    pdfConverter.PdfDocumentOptions.FitWidth = false;
                    pdfConverter.RenderingEngine = ExpertPdf.HtmlToPdf.RenderingEngine.Chrome;
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();

                    pdfConverter.SavePdfFromHtmlStringToStream(stringWriter.ToString(), Request.Url.AbsoluteUri.Replace(Request.Url.PathAndQuery, string.Empty),  stream);

                    string entryName = string.Format("Evaluation-{0}.pdf", response.User.EmployeeNumber);
                    // One employee can have several responses: the first keeps Evaluation-123.pdf
                    // and a later one becomes Evaluation-123-<response id>.pdf, so entry names
                    // stay distinct.
                    if (zip.ContainsEntry(entryName))
                    {
                        entryName = string.Format("Evaluation-{0}-{1}.pdf", response.User.EmployeeNumber, response.Id);
                    }
                    zip.AddEntry(entryName, stream.ToArray());
                }

                System.IO.MemoryStream outputStream = new System.IO.MemoryStream();

                // The archive is saved to memory first so its length is known for the
                // Content-Length header.
                zip.Save(outputStream);

                Response.Clear();
                Response.Buffer = true;
                Response.AddHeader("Content-Disposition", "attachment; filename=Evaluations.zip");
                Response.AddHeader("Content-Length", outputStream.Length.ToString());
                Response.ContentType = "application/zip";

                Response.BinaryWrite(outputStream.ToArray());
                Response.Flush();
                // Response.End stops the request here, so nothing later in the page lifecycle adds
                // to the download.
                Response.End();
            }

            base.OnLoad(e);
        }
    }
}
