/*
 * Describes an uploaded file by its URL and file name.
 */
namespace SelfEvaluation.Plugins
{
    public class UploadedFileInfo
    {
        public string Url { get; set; }
        public string FileName { get; set; }
    }        
}
