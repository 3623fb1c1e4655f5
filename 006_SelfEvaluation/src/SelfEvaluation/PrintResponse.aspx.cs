/*
 * Shows one evaluation response for printing, or in pdf mode returns it as a single PDF download.
 * OnPreInit requires a login and picks the mode from the query string. OnInit loads the response,
 * checks the View privilege and adds the PrintResponse user control with the response, its
 * evaluation and a title. Render either emits normal HTML or captures it for conversion. In pdf
 * mode the converted page comes first, followed by the pages of each uploaded file answer, merged
 * with iTextSharp.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SelfEvaluation.Controls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using System.Web.Configuration;
using ExpertPdf.HtmlToPdf;

namespace SelfEvaluation
{
    public class PrintResponse : System.Web.UI.Page
    {
        protected Telerik.Web.UI.RadScriptManager rsmScripts;
        protected PlaceHolder phPageContent;

        private User currentUser = null;
        private Response response = null;
        /// <summary>
        /// Only mode=pdf changes this; any other value, or none, keeps the printable HTML output.
        /// </summary>
        private string mode = "print";

        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;

            if (currentUser == null)
            {
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            if (Request.QueryString["mode"] != null && Request.QueryString["mode"] == "pdf")
            {
                this.mode = "pdf";
            }
        }

        protected override void OnInit(EventArgs e)
        {
            int? responseId = Request.QueryString.ToNullableInt("responseId");

            ResponseRepository rep = new ResponseRepository();
            this.response = rep.GetById(responseId.Value);

            IPrivilegeManager privilegePlugin = PluginLoader.GetPrivilegeManagerPlugin();
            // currentUser is not null here because OnPreInit's redirect ends the request for
            // anonymous users; a refused user is redirected, which also ends the request before
            // the control is built.
            if (!privilegePlugin.GetUserPrivilegesForResponse(currentUser.AliasOrSelf, this.response).Has(ResponsePrivilege.View))
            {
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }

            EvaluationRepository erep = new EvaluationRepository();
            // The control gets the evaluation loaded here, while Render reads the form objects
            // through response.Evaluation.
            var evaluation = erep.GetById(response.Evaluation.Id);

            SelfEvaluation.Controls.PrintResponse responseDisplay = (SelfEvaluation.Controls.PrintResponse)LoadControl("~/Controls/PrintResponse.ascx");
            responseDisplay.CurrentUser = currentUser;
            responseDisplay.Response = response;
            responseDisplay.Evaluation = evaluation;
            responseDisplay.PageTitle = this.EvaluationTitle(evaluation.Year);

            phPageContent.Controls.Add(responseDisplay);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.mode == "pdf")
            {
                var stringWriter = new System.IO.StringWriter();
                var htmlWriter = new HtmlTextWriter(stringWriter);

                // Renders the whole page, including the user control, into memory instead of the
                // response.
                base.Render(htmlWriter);

                PdfConverter pdfConverter = new PdfConverter();

                if (WebConfigurationManager.AppSettings["ExpertPdfLicenseKey"].IsNotNullOrEmpty())
                {
                    pdfConverter.LicenseKey = WebConfigurationManager.AppSettings["ExpertPdfLicenseKey"];
                }

                pdfConverter.PdfDocumentOptions.TopMargin = 36;
                pdfConverter.PdfDocumentOptions.RightMargin = 36;
                pdfConverter.PdfDocumentOptions.BottomMargin = 36;
                pdfConverter.PdfDocumentOptions.LeftMargin = 36;
                pdfConverter.PdfDocumentOptions.JpegCompressionEnabled = false;
                pdfConverter.PdfDocumentOptions.FitWidth = false;
                pdfConverter.RenderingEngine = RenderingEngine.Chrome;

                System.IO.MemoryStream coreEvaluationStream = new System.IO.MemoryStream();

                // The site root (scheme and host) is passed so that relative images and styles in
                // the HTML resolve.
                pdfConverter.SavePdfFromHtmlStringToStream(stringWriter.ToString(), Request.Url.AbsoluteUri.Replace(Request.Url.PathAndQuery, string.Empty), coreEvaluationStream);

                // A4 page size with 36-point (half-inch) margins on every side.
                Document document = new Document(PageSize.A4, 36, 36, 36, 36);

                System.IO.MemoryStream outputStream = new System.IO.MemoryStream();

                PdfCopy pdfCopy = new iTextSharp.text.pdf.PdfCopy(document, outputStream);

                document.Open();

                PdfReader pdfCoreReader = new PdfReader(coreEvaluationStream.ToArray());

                // PdfReader numbers pages from 1, so the loop runs from 1 to NumberOfPages
                // inclusive.
                for (int i = 1; i <= pdfCoreReader.NumberOfPages; i++)
                {
                    PdfImportedPage page = pdfCopy.GetImportedPage(pdfCoreReader, i);
                    pdfCopy.AddPage(page);
                }

                // Uploads are appended in form-object order after the core pages; for example, a
                // 3-page core followed by uploads of 2 and 1 pages gives a 6-page PDF in that
                // order.
                foreach (IFormObject formObject in response.Evaluation.FormObjects.Where(fo => fo.ObjectType == "FileUploadObject"))
                {
                    ResponseValue rv = this.response.ResponseValues.FirstOrDefault(r => r.Object.Id == formObject.Id);

                    // Upload fields left empty add no pages.
                    if (rv == null || rv.FileValue == null)
                        continue;


                    // Each uploaded file is read as a PDF.
                    PdfReader pdfReader = new PdfReader(rv.FileValue.Data);

                    for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                    {
                        PdfImportedPage page = pdfCopy.GetImportedPage(pdfReader, i);
                        pdfCopy.AddPage(page);
                    }
                }

                // Close finishes writing the merged PDF into outputStream, so it must come before
                // ToArray.
                document.Close();

                byte[] data = outputStream.ToArray();

                Response.Clear();
                Response.Buffer = true;
                Response.AddHeader("Content-Disposition", "attachment; filename=Evaluation-" + response.User.EmployeeNumber + ".pdf");
                Response.AddHeader("Content-Length", data.Length.ToString());
                Response.ContentType = "application/pdf";
                Response.BinaryWrite(data);
                Response.Flush();
                // Ending the response here keeps the normal page output from following the PDF
                // bytes.
                Response.End();
            }
            else
            {
                base.Render(writer);
            }
        }
    }
}
