/*
 * Stores uploaded CVs and response attachments as byte arrays on the response's entities and
 * builds the download URLs for them. SaveCurriculumVitae writes the CV and saves the response
 * inside Workflow.Save, while SaveAttachment only updates the response value in memory. FileExists
 * reads a URL back: it recognises the two URL shapes that GetCurriculumVitaeFileInfo and
 * GetAttachmentFileInfo produce and checks that the response still holds the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// Keeps CVs (CvFiles) and attachments (ResponseAttachments) in the database; the site's own handlers
    /// File/Download.ashx and Admin/Evaluations/ResponseAttachmentDownload.ashx hand them out.
    /// </summary>
    public class FileStore : IFileStore
    {
        /// <summary>
        /// Both patterns are anchored only at the end, so any site root before the handler path is
        /// accepted, e.g. "/app/File/Download.ashx?responseId=42" yields response 42.
        /// </summary>
        private static readonly Regex CvUrl = new Regex(@"File/Download\.ashx\?responseId=(\d+)$");
        private static readonly Regex AttachmentUrl = new Regex(@"ResponseAttachmentDownload\.ashx\?responseId=(\d+)&fieldId=(\d+)$");

        public bool FileExists(UploadedFileInfo fileInfo)
        {
            if (fileInfo == null || string.IsNullOrEmpty(fileInfo.Url))
            {
                return false;
            }

            var responses = new ResponseRepository();
            var cv = CvUrl.Match(fileInfo.Url);
            if (cv.Success)
            {
                var response = responses.GetById(int.Parse(cv.Groups[1].Value));
                return response != null && response.CvFile != null;
            }

            var attachment = AttachmentUrl.Match(fileInfo.Url);
            if (attachment.Success)
            {
                var response = responses.GetById(int.Parse(attachment.Groups[1].Value));
                var fieldId = int.Parse(attachment.Groups[2].Value);
                // An attachment exists when some value of the response for that field carries a
                // file.
                return response != null && response.ResponseValues.Any(rv => rv.Field != null && rv.Field.Id == fieldId && rv.FileValue != null);
            }

            // URLs of any other shape are reported as missing.
            return false;
        }

        public UploadedFileInfo GetCurriculumVitaeFileInfo(Response response)
        {
            return new UploadedFileInfo { FileName = response.CvFileName, Url = SiteRoot() + "File/Download.ashx?responseId=" + response.Id };
        }

        public UploadedFileInfo SaveCurriculumVitae(Response response, string uploadFileName, Stream uploadFileStream)
        {
            // The stream is read to its end before the save begins, so the whole upload is in
            // memory when the entity is written.
            var data = ReadAll(uploadFileStream);
            Workflow.Save(() =>
            {
                var now = DateTime.Now;
                // An existing CvFile is overwritten in place; CreatedAt is set only for a new one,
                // while UpdatedAt takes the same moment on every upload.
                var cvFile = response.CvFile ?? new CvFile { Response = response, CreatedAt = now };
                Fill(uploadFileName, (name, extension, type) =>
                {
                    cvFile.Filename = name;
                    cvFile.Extension = extension;
                    cvFile.Type = type;
                });
                cvFile.Size = data.Length;
                cvFile.Data = data;
                cvFile.UpdatedAt = now;
                response.CvFile = cvFile;
                // The response keeps the bare file name for display, and its CV status becomes
                // Available.
                response.CvFileName = Path.GetFileName(uploadFileName);
                response.CvStatus = CvStatus.Available;
                new ResponseRepository().Save(response);
            });
            return GetCurriculumVitaeFileInfo(response);
        }

        public UploadedFileInfo GetAttachmentFileInfo(ResponseValue responseValue)
        {
            return new UploadedFileInfo
            {
                FileName = responseValue.StringValue,
                Url = SiteRoot() + "Admin/Evaluations/ResponseAttachmentDownload.ashx?responseId=" + responseValue.Response.Id + "&fieldId=" + responseValue.Field.Id
            };
        }

        // the attachment goes with the response value: saving the response saves it
        public UploadedFileInfo SaveAttachment(Response response, ResponseValue responseValue, int fieldId, string uploadFileName, Stream uploadFileStream)
        {
            var data = ReadAll(uploadFileStream);
            var now = DateTime.Now;
            // The same rule as for CVs: the existing file record is reused and CreatedAt is
            // stamped only when it is new.
            var attachment = responseValue.FileValue ?? new ResponseAttachment { ResponseValue = responseValue, CreatedAt = now };
            Fill(uploadFileName, (name, extension, type) =>
            {
                attachment.Filename = name;
                attachment.Extension = extension;
                attachment.Type = type;
            });
            attachment.Size = data.Length;
            attachment.Data = data;
            attachment.UpdatedAt = now;
            responseValue.FileValue = attachment;
            responseValue.Response = response;
            // The value's text holds the file name, which GetAttachmentFileInfo hands back as
            // FileName.
            responseValue.StringValue = Path.GetFileName(uploadFileName);
            return GetAttachmentFileInfo(responseValue);
        }

        private static void Fill(string uploadFileName, Action<string, string, string> set)
        {
            // Example: "C:\docs\Cv.PDF" gives name "Cv.PDF", extension "pdf" (dot removed, lower
            // case) and the MIME type MimeMapping finds for that name.
            var name = Path.GetFileName(uploadFileName);
            set(name, Path.GetExtension(name).TrimStart('.').ToLowerInvariant(), MimeMapping.GetMimeMapping(name));
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static string SiteRoot()
        {
            // A root of "/app" becomes "/app/", and a missing root becomes "/", so handler paths
            // can be appended directly.
            var root = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.EndsWith("/") ? root : root + "/";
        }
    }
}
