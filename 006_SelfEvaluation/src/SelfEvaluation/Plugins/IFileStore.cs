/*
 * Declares storage for uploaded files: an existence check, plus reading and saving a response's CV
 * and a response value's attachments, with each lookup or save returning UploadedFileInfo.
 */
using SelfEvaluation.Domain.Entities;
using System.IO;

namespace SelfEvaluation.Plugins {
    public interface IFileStore {
        bool FileExists(UploadedFileInfo fileInfo);
        UploadedFileInfo GetCurriculumVitaeFileInfo(Response response);
        UploadedFileInfo SaveCurriculumVitae(Response response, string uploadFileName, Stream uploadFileStream);
        UploadedFileInfo GetAttachmentFileInfo(ResponseValue responseValue);
        UploadedFileInfo SaveAttachment(Response response, ResponseValue responseValue, int fieldId, string uploadFileName, Stream uploadFileStream);
    }
}
