using System.Web.Services;

namespace FenvoRo
{
    /// <summary>The StudyQuiz integration web service: its results as the log-in page's WebserviceTest() names them.</summary>
    public class StudyQuiz : WebService
    {
        public class UserResult
        {
        }

        public class GroupsResult
        {
        }
    }
}
