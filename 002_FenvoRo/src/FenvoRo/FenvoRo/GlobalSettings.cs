/*
 * Holds an exam upload size as text and a timetable authentication flag.
 */
using System.Web;

namespace FenvoRo
{
    public class GlobalSettings
    {
        public string ExamMaxUploadFileSize = "";

        public bool useAuthForWebtimetable = true;
    }
}
